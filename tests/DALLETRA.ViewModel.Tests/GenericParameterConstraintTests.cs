using System.Linq;
using DALLETRA.TransformFramework.Features.Math;
using DALLETRA.Units;
using DALLETRA.ViewModel.TypeConstraints;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    // The type browser builds its constraints while every parameter node is still empty and no
    // view model listens to a constraint's ResolvedTypeChanged, so the test builds the constraint
    // as ResolvedGenericParameterTypeViewModel.CreateConstraints does, over nodes already set.
    public class GenericParameterConstraintTests
    {
        /// <summary>
        /// T of UnitsSubtractor&lt;T, TBaseUnit&gt; must be a Unit&lt;TBaseUnit&gt;: a constraint built
        /// once TBaseUnit is chosen reports its type going unresolved when TBaseUnit is cleared.
        /// </summary>
        [Fact]
        public void ConstraintBuiltOverAChosenSiblingReportsItsTypeGoingUnresolved()
        {
            var root = new ResolvedTypeViewModel { Type = typeof(UnitsSubtractor<,>) };
            var t = root.Children.Single(c => c.GenericArgumentType.Name == "T");
            var baseUnit = root.Children.Single(c => c.GenericArgumentType.Name == "TBaseUnit");
            baseUnit.Type = typeof(DimensionlessUnit);

            var constraint = new GenericParameterConstraint(t.GenericArgumentType.GetGenericParameterConstraints().Single(), t, root.Children);
            int raised = 0;
            constraint.ResolvedTypeChanged += (s, e) => raised++;
            baseUnit.Type = null;

            Assert.Null(constraint.ResolvedType);
            Assert.Equal(1, raised);
            constraint.Discard();
        }
    }
}
