/*
 * Holds an IsImage flag alongside an image and a reference string.
 */
using System;
using System.Drawing;

namespace CyvaRex
{
    [Serializable]
    public struct ImageOrReference
    {
        public bool IsImage;
        public Image Image;
        public string ReferenceImage;
    }
}
