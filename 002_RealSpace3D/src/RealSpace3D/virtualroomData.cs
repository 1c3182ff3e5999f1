/*
 * Holds the public state of one virtual room (identity, flags, center, fLength, display object,
 * trigger state) and supplies a comparer that orders these records by fLength.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RealSpace3D {
    public class virtualroomData {
        public string                   sID;
        public string                   sName;
        public bool                     bCurrent;
        public bool                     bIn;
        public bool                     bSortIn;

        public float                    fLength;
        public Vector3                  vCenter;

        public GameObject               roomDisplay;

        public bool                     bResetFlag;

        public bool                     bSoundSourceInVirtualRoom;
        public float                    fInOut_VirtualRoomTime;
        public eTRIGGERSTATE           theTriggerState;

    }



    public class LengthComparer : IComparer<virtualroomData> {
        public int Compare(virtualroomData x, virtualroomData y) {
            // Sorts by fLength in ascending order: with x.fLength 2.5 and y.fLength 4.0, CompareTo
            // returns a negative value, so x comes first.
            return (x.fLength).CompareTo(y.fLength);
        }
    }
}
