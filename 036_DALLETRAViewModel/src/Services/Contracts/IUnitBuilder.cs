/*
 * Builds a unit from a root type or from a given unit and exposes the created unit.
 */
using System;
using DALLETRA.Units;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IUnitBuilder
    {
        void SetRootType(Type rootType);
        void SetUnit(UnitBase unit);
        UnitBase CreatedUnit { get; }
    }
}
