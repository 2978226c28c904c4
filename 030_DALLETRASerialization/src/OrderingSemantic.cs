/*
 * Three members; a default value of this type is NotApplicable.
 */
namespace DALLETRA.Serialization
{
	enum OrderingSemantic
	{
		NotApplicable,
		Ordered,
		Unordered
	}
}
