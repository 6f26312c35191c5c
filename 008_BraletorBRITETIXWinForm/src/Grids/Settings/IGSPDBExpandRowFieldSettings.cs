/*
 * Defines settings for GSPDBExpandRowFieldSetting items tied to a table setting, with row height,
 * visibility, compile steps, stream save and load, and string array output.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System.IO;

    public interface IGSPDBExpandRowFieldSettings
    {
        void ClearCompileInfo();
        void Compile();
        int IndexOf(GSPDBExpandRowFieldSetting item);
        void LoadFromStream(Stream stream);
        void SaveToStream(Stream stream);
        string[] ToValueArray();

        int RowHeight { get; set; }

        GSPDBTableSetting TableSetting { get; }

        bool Visible { get; set; }
    }
}
