/*
 * Notifies another window, found by its exact title, by sending it a message registered under a
 * shared name. RegisterWindowMessage gives the same id to every process that registers the same
 * string, which lets the receiver recognize the message.
 */
using System;
using System.Runtime.InteropServices;

namespace ADLDownload
{
    public class WindowsMessage
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        public static bool SendMessage(string targetWindowName, string message)
        {
            Log.Instance.Print(string.Format("FindWindow-->target:{0}", targetWindowName), LogType.Debug, Program.id);
            IntPtr targetHwnd = FindWindow(null, targetWindowName);
            if (targetHwnd == IntPtr.Zero)
            {
                return false;
            }
            Log.Instance.Print(string.Format("RegisterWindowMessage-->message:{0}", message), LogType.Debug, Program.id);
            uint messageId = RegisterWindowMessage(message);
            // Zero is the failure value of RegisterWindowMessage, so nothing is sent.
            if (messageId == 0)
            {
                return false;
            }
            Log.Instance.Print(string.Format("CallBackToWindow-->targetHwnd:{0} msgHwnd:{1} target:{2} message:{3}", targetHwnd, messageId, targetWindowName, message), LogType.Debug, Program.id);
            // SendMessage blocks until the target window procedure returns; its result is ignored,
            // so true only means the window was found and the message was sent.
            SendMessage(targetHwnd, messageId, UIntPtr.Zero, IntPtr.Zero);
            return true;
        }
    }
}
