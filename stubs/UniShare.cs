// Stand-in for the native share asset: there is no screen or share sheet here, so it prints what
// it would do.
using System;
using UnityEngine;

/// <summary>
/// Takes screenshots and hands them to the system's share sheet.
/// </summary>
public class UniShare : MonoBehaviour
{
    bool hasScreenshot;

    public void TakeScreenshot()
    {
        hasScreenshot = true;
        Console.WriteLine("Share: screenshot taken");
    }

    public void ShareScreenshot()
    {
        Console.WriteLine(hasScreenshot ? "Share: screenshot shared" : "Share: no screenshot to share");
    }

    public void TakeScreenshotAndShare()
    {
        TakeScreenshot();
        ShareScreenshot();
    }
}
