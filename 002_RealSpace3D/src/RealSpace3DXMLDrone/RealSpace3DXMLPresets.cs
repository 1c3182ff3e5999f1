/*
 * Plain data classes, each holding one record of RealSpace3D settings as public read-write
 * properties in the shape XmlSerializer reads and writes; none holds logic or refers to another.
 */
using System;
using System.Xml.Serialization;
using Object = UnityEngine.Object;
using UnityEngine;

namespace RealSpace3DXMLDrone
{
    [Serializable]
    public class RealSpace3D_Version
    {
        /// <summary>
        /// Under default XmlSerializer mapping each property becomes an element of the same name,
        /// so renaming a property changes the element the XML must carry.
        /// </summary>
        public string Current { get; set; }
    }

    [Serializable]
    public class RealSpace3D_CustomDataPath
    {
        public string CustomDataPath { get; set; }
    }    

    [Serializable]
    public class RealSpace3D_PreviousPresets
    {
        public string sPreset { get; set; }
    }

    [Serializable]
    public class RealSpace3D_ReflectionCoefficients
    {
        public string ReflectionMaterial { get; set; }
        /// <summary>
        /// The XML text for Coefficient must parse as a float, or deserialization throws rather
        /// than leaving zero.
        /// </summary>
        public float Coefficient { get; set; }
    }

    [Serializable]
    public class RealSpace3D_VirtualRoomPresets
    {
        public string Type { get; set; }
        public string LeftWall { get; set; }
        public string RightWall { get; set; }
        public string FrontWall { get; set; }
        public string BackWall { get; set; }
        public string Ceiling { get; set; }
        public string Floor { get; set; }
    }

    [Serializable]
    public class RealSpace3D_HRTFs
    {
        public string Filename { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class RealSpace3D_HRTFs_Exposed
    {
        /// <summary>
        /// XmlSerializer reads these bools by XML boolean rules, so 1 and 0 are accepted too.
        /// </summary>
        public bool Expose { get; set; }  //Expose  true/false
        public bool CustomHRTF_Selector { get; set; }
        public string Description { get; set; }
    }
}
