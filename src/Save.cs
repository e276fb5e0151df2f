/*
 * Serializable container holding a single growable list of integers.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class Save
{
    public List<int> EasyLevelStat = new List<int>();
}
