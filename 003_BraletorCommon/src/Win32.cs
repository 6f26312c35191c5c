/*
 * Managed versions of a few user32 calls, built on WinForms. Windows are found with
 * Control.FromHandle, so IsWindowVisible, GetWindow and PostMessage return false or IntPtr.Zero
 * for a handle that is not a control of this process. The message-loop methods let a
 * PeekMessage/TranslateMessage/DispatchMessage loop compile and run, with Application.DoEvents
 * doing the work.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Braletor.Common
{
    /// <summary>
    /// Windows 消息与窗口函数。user32 在 Mono 下不存在，因此这里用 WinForms 的托管成员实现
    /// 调用方用到的部分：消息泵交给 Application.DoEvents，EM_SETSEL 转为控件的文本选择。
    /// </summary>
    public static class Win32
    {
        public const int WM_KILLFOCUS = 0x0008;
        public const int WM_PAINT = 0x000F;
        public const int EM_SETSEL = 0x00B1;
        public const int GW_CHILD = 5;

        /// <summary>
        /// This struct exists only for the call signatures; none of these methods reads or fills
        /// its fields.
        /// </summary>
        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public Point pt;
        }

        /// <summary>
        /// 系统颜色索引 COLOR_XXX（0..30）对应的颜色
        /// </summary>
        private static readonly KnownColor[] SysColors = new KnownColor[] {
            KnownColor.ScrollBar, KnownColor.Desktop, KnownColor.ActiveCaption, KnownColor.InactiveCaption,
            KnownColor.Menu, KnownColor.Window, KnownColor.WindowFrame, KnownColor.MenuText,
            KnownColor.WindowText, KnownColor.ActiveCaptionText, KnownColor.ActiveBorder, KnownColor.InactiveBorder,
            KnownColor.AppWorkspace, KnownColor.Highlight, KnownColor.HighlightText, KnownColor.Control,
            KnownColor.ControlDark, KnownColor.GrayText, KnownColor.ControlText, KnownColor.InactiveCaptionText,
            KnownColor.ControlLightLight, KnownColor.ControlDarkDark, KnownColor.ControlLight, KnownColor.InfoText,
            KnownColor.Info, KnownColor.Control, KnownColor.HotTrack, KnownColor.GradientActiveCaption,
            KnownColor.GradientInactiveCaption, KnownColor.MenuHighlight, KnownColor.MenuBar };

        /// <summary>
        /// 负值为系统颜色（高位标志 | COLOR_XXX 索引），转换为 0x00BBGGRR；其他值原样返回。
        /// </summary>
        public static int ColorToRGB(int color)
        {
            if (color >= 0)
                return color;
            // The low byte is the index. For example, 0x80000005 as an int is negative and picks
            // entry 5, KnownColor.Window. Indexes 31 to 255 give 0.
            int index = color & 0xFF;
            if (index >= SysColors.Length)
                return 0;
            return ColorTranslator.ToWin32(Color.FromKnownColor(SysColors[index]));
        }

        public static bool IsWindowVisible(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            return control != null && control.Visible;
        }

        public static IntPtr GetWindow(IntPtr hWnd, int cmd)
        {
            Control control = Control.FromHandle(hWnd);
            // Only GW_CHILD is handled, and the answer is the first control in the Controls
            // collection.
            if (cmd != GW_CHILD || control == null || control.Controls.Count == 0)
                return IntPtr.Zero;
            return control.Controls[0].Handle;
        }

        /// <summary>
        /// 投递消息：在控件的消息循环中异步执行。只支持 EM_SETSEL（lParam 为 -1 时选到末尾）。
        /// </summary>
        public static bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || msg != EM_SETSEL || !(control is TextBoxBase || control is ComboBox))
                return false;
            // BeginInvoke needs the control's handle to exist, and it runs the selection later on
            // the control's UI thread. A true result therefore only means the request was queued.
            control.BeginInvoke((MethodInvoker)delegate
            {
                // An lParam below zero selects to the end: wParam 3 on a 10-character text gives
                // length 7. Otherwise lParam is the end position, so 2 and 5 select 3 characters.
                int length = lParam < 0 ? control.Text.Length - wParam : lParam - wParam;
                if (control is TextBoxBase)
                    ((TextBoxBase)control).Select(wParam, length);
                else
                    ((ComboBox)control).Select(wParam, length);
            });
            return true;
        }

        /// <summary>
        /// 处理队列中的全部消息；处理后队列为空，故返回 false。
        /// </summary>
        public static bool PeekMessage(ref MSG msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove)
        {
            // Returning false ends a caller's while (PeekMessage(...)) loop after one pass.
            // Because msg is never filled, TranslateMessage and DispatchMessage have nothing to
            // act on.
            Application.DoEvents();
            return false;
        }

        public static bool TranslateMessage(ref MSG msg)
        {
            return false;
        }

        public static IntPtr DispatchMessage(ref MSG msg)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// 等待新消息
        /// </summary>
        public static bool WaitMessage()
        {
            // This sleeps 10 ms and reports success without looking at the queue, so a caller's
            // wait loop becomes a polling loop.
            Thread.Sleep(10);
            return true;
        }
    }
}
