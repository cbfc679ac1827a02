/*
 * Bundles a RenderTexture with its width, height and depth, so a 3D volume and its dimensions
 * travel together as one value.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.CellularAutomata
{
    public struct RenderVolumeInfo
    {
        public RenderTexture VolumeTexture;
        public int Width;
        public int Height;
        public int Depth;

        public RenderVolumeInfo(RenderTexture volume, int width, int height, int depth)
        {
            VolumeTexture = volume;
            Width = width;
            Height = height;
            Depth = depth;
        }
    }
}
