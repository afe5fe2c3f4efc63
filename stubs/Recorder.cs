// Stand-in for the GIF replay recording asset: there is no renderer here, so it prints what it
// would do.
using System;
using UnityEngine;

namespace Assets.GifAssets.GifReplay
{
    /// <summary>
    /// Records the last seconds of play and encodes them as a GIF.
    /// </summary>
    public class Recorder : MonoBehaviour
    {
        public void StopRecording()
        {
            Console.WriteLine("Gif: recording stopped");
        }

        public void EncodeToGif()
        {
            Console.WriteLine("Gif: encoded");
        }
    }
}
