/*
 * Holds public counters for chunks and voxels plus three spare floats. LoadVoxelActor increments
 * voxelsCount as it fills an actor.
 */
using UnityEngine;

namespace VoxelToolbox
{
    public class VoxelInfoTool
    {
        public int chunksCount;
        public int changedChunks;
        public int renderedChunks;
        public int inactiveChunks;

        public int voxelsCount;
        public int changedVoxelsCount;

        public float userFloatVal1;
        public float userFloatVal2;
        public float userFloatVal3;
    }
}
