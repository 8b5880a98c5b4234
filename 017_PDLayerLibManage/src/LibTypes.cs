using System.ComponentModel;

namespace PDLayer.LibManage
{
    /// <summary>
    /// A library entry that copies its values into another of its kind.
    /// </summary>
    public interface ICopy
    {
        bool CopyTo(object obj);
    }

    /// <summary>
    /// Which library an index file belongs to.
    /// </summary>
    public enum LibraryType
    {
        Cabinet,
        Module,
    }

    /// <summary>
    /// Why a cabinet in the library cannot be used as it is.
    /// </summary>
    public enum SateInfoAll
    {
        [Description("画质信息不完整")]
        TonePropertyIncomplete,
    }
}

namespace PDLayer.LibManage.UIModel
{
    /// <summary>
    /// What is being done to a library entry in the user interface.
    /// </summary>
    public enum ActionEnum
    {
        None,
    }

    /// <summary>
    /// Where a library entry came from.
    /// </summary>
    public enum ActionPath
    {
        Unknown,
    }
}
