/*
 * Static helpers for the Revit exporter. They provide less-than predicates over enum values,
 * strings, levels and elements, and modal message boxes for errors, notices and yes/no prompts.
 * They also build a save dialog preset from the document's path and convert level elevations to a
 * value rounded to three decimals. One shared flag, eventsNotHooked, records whether event hooking
 * has been done.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    /// <summary>
    /// 公共方法类
    /// </summary>
    internal static class Module1
    {
        /// <summary>
        /// True until the command has hooked the document-closing and idling events once.
        /// </summary>
        internal static bool eventsNotHooked = true;

        /// <summary>
        /// Elapsed milliseconds, as clock() gives them; the callers only take differences.
        /// </summary>
        internal static double clock()
        {
            // Environment.TickCount is an integer millisecond count since system start, widened
            // here to double.
            return Environment.TickCount;
        }

        // less<> of the STL/CLR containers
        internal static bool less(GeoPool.ElementTypeEnum a, GeoPool.ElementTypeEnum b)
        {
            return a < b;
        }

        internal static bool lessOrdinal(string a, string b)
        {
            // Ordinal comparison orders by character code, independent of culture; the string
            // overload of less below gives the same result.
            return string.CompareOrdinal(a, b) < 0;
        }

        internal static bool less(string a, string b)
        {
            return string.CompareOrdinal(a, b) < 0;
        }

        /// <summary>
        /// 显示错误信息
        /// </summary>
        internal static void PrintException(System.Exception e)
        {
            MessageBox.Show(e.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);
        }

        internal static void PrintDebug(string str)
        {
            MessageBox.Show(str, "prompt", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);
        }

        internal static bool DebugChooser(string str)
        {
            // Returns true only for Yes; any other dialog result gives false.
            if(MessageBox.Show(str, "prompt", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal static SaveFileDialog NewSaveFileDialog(Document document)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = CALMELIOExporterUtil.Properties.Resources.export_e5dPath;
            string fileName;
            // With no path, only the title supplies the file name and the dialog's start folder is
            // left at its default.
            if (document.PathName != null && document.PathName != string.Empty)
            {
                sfd.InitialDirectory = System.IO.Path.GetDirectoryName(document.PathName);
                fileName = Path.GetFileName(document.PathName);
            }
            else
            {
                fileName = Path.GetFileName(document.Title);
            }
            // "Tower.rvt" contains a dot and becomes "Tower.rvt.E5D"; a bare "Tower" gets ".rvt"
            // added, so it also becomes "Tower.rvt.E5D".
            if (fileName.LastIndexOf(".") != -1)
            {
                sfd.FileName = fileName + ".E5D";
            }
            else
            {
                sfd.FileName = fileName + ".rvt" + ".E5D";
            }

            sfd.Filter = "E5D files(*.E5D)|*.E5D";
            return sfd;
        }

        internal static bool ccp_Level_WithID(Autodesk.Revit.DB.Level a, Autodesk.Revit.DB.Level b)
        {
            // Compares the integer values of the element ids, so levels are ordered by id, not by
            // height.
            return a.Id.IntegerValue < b.Id.IntegerValue;
        }

        //限制标高小数点后三位有效数
        internal static double GetElevationMeter(Autodesk.Revit.DB.Level l)
        {
            // Floor(x + 0.5) rounds half upward to a whole number before dividing by 1000: a
            // product of 3048.5 gives 3049, then 3.049; -1.5 gives -1, then -0.001.
            return Math.Floor(l.ProjectElevation * CALMELIOExporterUtil.GeometryUtils.FT2MM + 0.5) / 1000.0;
        }

        internal static bool ccp_Level_WithElevation(Autodesk.Revit.DB.Level a, Autodesk.Revit.DB.Level b)
        {
            // Uses the same rounding as GetElevationMeter, so two levels that round to the same
            // value are not less than each other in either order.
            double high_a = Math.Floor(a.ProjectElevation * CALMELIOExporterUtil.GeometryUtils.FT2MM + 0.5) / 1000.0;
            double high_b = Math.Floor(b.ProjectElevation * CALMELIOExporterUtil.GeometryUtils.FT2MM + 0.5) / 1000.0;
            if (high_a < high_b)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal static bool ccp_Element_WithID(Element a, Element b)
        {
            return a.Id.IntegerValue < b.Id.IntegerValue;
        }
    }
}
