using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Common.Log;
using static Nova.SILayer.CommunicationProtocol.ThirdGenerationAddressMappingScanBoard;

namespace Nova.DMLayer.Object.Cabinet
{
    /// <summary>
    /// Reads a receiver-card configuration file (.rcfgx): an XML document
    /// &lt;Rcfgx ModuleName="..."&gt; with a &lt;Config&gt; element and the card's parameter blocks as
    /// &lt;Block Address="02000000"&gt;base64&lt;/Block&gt; (address in hex).
    /// </summary>
    public static class RcfgxFileHelper
    {
        /// <summary>
        /// Not an rcfgx read when fileName is null or empty. Otherwise the read is from the file;
        /// binData and xmlData stay null when it cannot be read or is not an rcfgx document.
        /// </summary>
        public static RcfgxFileReadParam ReadRcfgxFile(string fileName)
        {
            var param = new RcfgxFileReadParam { IsRcfgxFile = !string.IsNullOrEmpty(fileName) };
            if (!param.IsRcfgxFile)
            {
                return param;
            }
            try
            {
                var root = XDocument.Load(fileName).Root;
                if (root?.Name != "Rcfgx")
                {
                    return param;
                }
                var blocks = root.Elements("Block").ToDictionary(
                    block => uint.Parse((string)block.Attribute("Address"), NumberStyles.HexNumber),
                    block => Convert.FromBase64String(block.Value.Trim()));
                param.ModuleName = (string)root.Attribute("ModuleName");
                param.xmlData = root.Element("Config");
                param.binData = blocks;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ReadRcfgxFile", ex, ErrLevel.Warn);
            }
            return param;
        }
    }

    /// <summary>
    /// What an .rcfgx file holds: its blocks by card address, its Config element and the module
    /// name.
    /// </summary>
    public class RcfgxFileReadParam
    {
        /// <summary>
        /// The blocks an .rcfgx file carries. A card read takes these from the file (missing ones
        /// fail the read of that block) and skips the others.
        /// </summary>
        public static List<uint> AddressList { get; } = new List<uint>
        {
            ScannerCapabilityParamAddr, 0x02000400, 0x02000537, SoftWareSpaceAddr, ModuleRunLineTableAddr,
            Module_ScanSequenceInfoAddr, 0x1C000000, ScanCbbModeAddr, ScannerIrCanbinetCfgAddr,
            ScanBoardRunLineTableAddr, LightPlankFlashTopologyAddr, Register5359Addres, LowGrayCorrectEnAddr,
            Scanner_2038SBlankOptimizationLevelAddr1, CabinetAddr,
        };

        public bool IsRcfgxFile { get; set; }

        public Dictionary<uint, byte[]> binData { get; set; }

        public XElement xmlData { get; set; }

        public string ModuleName { get; set; }
    }
}
