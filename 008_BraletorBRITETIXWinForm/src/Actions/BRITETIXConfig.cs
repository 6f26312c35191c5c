using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// The &lt;adapters&gt; list of the configuration file.
    /// </summary>
    public class AdapterSectionCollection : List<AdapterSection>
    {
    }

    /// <summary>
    /// The library's configuration, read once with XmlSerializer from BRITETIX.config in the
    /// application directory:
    /// &lt;BRITETIXConfig&gt;&lt;adapters&gt;&lt;adapter type=".." assembly=".."/&gt;&lt;/adapters&gt;&lt;/BRITETIXConfig&gt;.
    /// Without the file the configuration is empty.
    /// </summary>
    [Serializable, XmlRoot("BRITETIXConfig")]
    public class BRITETIXConfig
    {
        public const string ConfigFileName = "BRITETIX.config";

        private static BRITETIXConfig _config;

        [XmlArray("adapters"), XmlArrayItem("adapter")]
        public AdapterSectionCollection Adapters { get; set; } = new AdapterSectionCollection();

        public static BRITETIXConfig GetConfig()
        {
            if (_config == null)
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
                if (File.Exists(file))
                {
                    using (FileStream stream = File.OpenRead(file))
                        _config = (BRITETIXConfig)new XmlSerializer(typeof(BRITETIXConfig)).Deserialize(stream);
                }
                else
                    _config = new BRITETIXConfig();
            }
            return _config;
        }
    }
}
