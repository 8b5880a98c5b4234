namespace ChipCommon.Enums
{
    public enum TransferState
    {
        Normal,
        SendFreMsg,
        ToObject,
        setpF,
        ChipChanged,
        UpdateChipModelDatas,
        ReadData,
        ImportProject,
        WriteData,
    }
}
