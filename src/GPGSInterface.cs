/*
 * Declares an achievement enumeration inside an otherwise empty MonoBehaviour; TOTAL is its only
 * value.
 */
using UnityEngine;

public class GPGSInterface : MonoBehaviour
    {
        public enum enACHIEVEMENTS
        {
            TOTAL                              = 0,
        };
    }
