/*
 * Minimizes the active native window whenever the Unity application loses focus, calling the Win32
 * GetActiveWindow and ShowWindow functions through P/Invoke.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class TestClose : MonoBehaviour
{
    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            ShowWindow(GetActiveWindow(), SW_SHOWMINIMIZED);
        }
    }


    [DllImport("user32.dll")]
    private static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern System.IntPtr GetActiveWindow();


    private const int SW_SHOWMINIMIZED = 2;
}
