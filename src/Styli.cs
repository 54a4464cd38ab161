/*
 * Describes a stylus by name, part number, type, material and named dimensions.
 */
using System;
using System.Collections.Generic;

namespace CyvaRex
{
    [Serializable]
    public struct Styli
    {
        public string Name;
        public string PartNumber;
        public StyliType Type;
        public StyliMaterial Material;
        /// <summary>
        /// Keys are free strings; the legacy converter stores tip width under "radius".
        /// </summary>
        public Dictionary<string, double> Dimensions;
    }

    public enum StyliType
    {
        Ball,
        Barrel,
        Engineered
    }

    public enum StyliMaterial
    {
        Stainless440C,
        Carbide,
        Engineered,
        Poymer
    }
}
