/*
 * Names the host step in which a chip plug-in is made; CreateUserControl passes it to the
 * plug-in's InitParam.
 */
namespace ChipCommon.Enums
{
    public enum TransferState
    {
        Normal,
        SendFreMsg,
        ToObject,
        setpF,
        first_Matching,
        ChipChanged,
        UpdateChipModelDatas,
        ReadData,
        ImportProject,
        WriteData,
    }
}
