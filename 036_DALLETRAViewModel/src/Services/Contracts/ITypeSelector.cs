/*
 * Lets a caller pick a type, either one implementing given types or a closed form of a generic
 * definition with fixed parameters, each in a blocking form and an async form.
 */
using System;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ITypeSelector
    {
        Type SelectType(params Type[] implementedTypes);
        /// <summary>
        /// The callback receives the chosen Type and the same callbackState that was passed in, so
        /// state reaches it without capture.
        /// </summary>
        void SelectTypeAsync<T>(Action<Type, T> callback, T callbackState, params Type[] implementedTypes);
        Type SelectType(Type genericTypeDefinition, params FixedGenericParameterInfo[] infos);
        void SelectTypeAsync<T>(Type genericTypeDefinition, Action<Type, T> callback, T callbackState, params FixedGenericParameterInfo[] infos);
    }
}
