// Stand-in records for the outside LED controller: what the controller was told to do, kept so
// that tests can assert on it. Source is "rest" (direct X-server API) or "unico" (u-center mode).
using System.Collections.Generic;

namespace StandIns
{
    /// <summary>A receiver-card bin write (rvcardbin / unico cabinet/bin).</summary>
    public sealed class BinWrite
    {
        public string Source { get; set; }
        public List<ulong> Ids { get; set; }
        public byte[] Bin { get; set; }
        /// <summary>As sent: a bool on REST (XxControllerCabinetController.cs:218), 0 on unico (UServerAPI.cs:300).</summary>
        public bool NotRefreshCard { get; set; }
    }

    /// <summary>A receiver-card firmware upload (rvupdate / unico cabinet/upgrade).</summary>
    public sealed class FirmwareUpdate
    {
        public string Source { get; set; }
        public List<ulong> Ids { get; set; }
        public int ModuleId { get; set; }
        public byte[] File { get; set; }
    }

    /// <summary>A solid (save to flash) or reboot request.</summary>
    public sealed class CabinetCommand
    {
        public string Source { get; set; }
        public List<ulong> Ids { get; set; }
        /// <summary>The "type" member of a solid request (always 1 on REST), else null.</summary>
        public int? Type { get; set; }
    }

    /// <summary>POST /api/v1/device/cabinet/state, either ?op=N or a JSON body with ids and type.</summary>
    public sealed class CabinetStateOp
    {
        public int? Op { get; set; }
        public List<ulong> Ids { get; set; }
        public int? Type { get; set; }
    }

    /// <summary>PUT /api/v1/device/cabinet/prestoreimage.</summary>
    public sealed class PreStoreImageSetting
    {
        public List<ulong> Ids { get; set; }
        public int AbnormalMode { get; set; }
        public int PrestoreImageType { get; set; }
    }

    /// <summary>POST /api/v1/device/cabinet/prestoreimage (multipart id, zoomType, file).</summary>
    public sealed class PreStoreImageUpload
    {
        public List<ulong> Ids { get; set; }
        public int ZoomType { get; set; }
        public string FileName { get; set; }
        public byte[] File { get; set; }
    }

    /// <summary>A receiver-card data write (tool/write/rvcard/data, unico write-data-transfer).</summary>
    public sealed class DataWrite
    {
        public string Source { get; set; }
        public int OutputIndex { get; set; }
        public int CardIndex { get; set; }
        public int SubCardId { get; set; }
        public uint Address { get; set; }
        public byte[] Data { get; set; }
    }
}
