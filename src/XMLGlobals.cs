/*
 * This class contains objects that remain between different scenes in order to contain serialized data.
 */

using UnityEngine;

public static class XMLGlobals
{
    /// <summary>
    /// The static initializer creates this before first use, so it is not null unless reassigned.
    /// </summary>
    public static XMLImageList imageList = new XMLImageList();
}
