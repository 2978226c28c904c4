/*
 * Pairs a runtime Type with a name; the constructor sets both, and the private setters keep them
 * read-only to callers.
 */
using System;

namespace DALLETRA.ViewModel
{
    internal sealed class AvailableUnitTypeInfo
    {
        public AvailableUnitTypeInfo(Type unitType, string name)
        {
            this.UnitType = unitType;
            this.Name = name;
        }

        public Type UnitType { get; private set; }

        public string Name { get; private set; }
    }
}
