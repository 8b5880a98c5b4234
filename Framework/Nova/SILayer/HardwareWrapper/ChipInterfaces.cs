using System.Collections.Generic;

namespace Nova.SILayer.HardwareWrapper
{
    public interface ICommunication2
    {
        List<T> GetPackages<T>();
    }

    public interface ICommonCbbInterface
    {
        void SetRegisterBadPoint(bool b);

        void IReplacecbbAddress(byte[] data, bool isSmart);
    }

    public interface IDecodeCbbInterface
    {
        byte[] GetDecodeRamTable(byte[] data, bool b = false);
    }
}
