/*
 * Static helpers for the ICND2169 ND chip that translate register codes, patch a receiver card's
 * configuration buffer in place and build its bad-point register data. IReplacecbbData writes
 * capability values from the card into fixed byte offsets through SetUshortValue.
 * SetBadPointRegiser sets the card's Scanboard02Info register arrays, then converts the card's
 * ChipRegisterBadPoint using the row list from GetBadPointRegisterData. The class keeps no state
 * of its own; it reads the card passed in and the shared CommonConstValue and ConstFunctionList
 * instances.
 */
using System;
using System.Collections.Generic;

namespace Chip_ICND2169_ND_Pro
{
  internal static  class ChipHelper
  {
    /// <summary>
    /// Maps a one-bit sub-field flag to a value: 0x01 gives 0xff, and 0x02 through 0x20 give 0x80
    /// down to 0x08, halving as the flag doubles. Any other input, such as 0 or two bits set,
    /// returns 0.
    /// </summary>
    public static byte GetGclkNumBySubField(byte subFiled)
    {
      byte no = 0;
            switch (subFiled)
            {
              case 0x01:
                no = 0xff;
                break;
              case 0x02:
                no = 0x80;
                break;
              case 0x04:
                no = 0x40;
                break;
              case 0x08:
                no = 0x20;
                break;
              case 0x10:
                no = 0x10;
                break;
              case 0x20:
                no = 0x08;
                break;
              default:
                break;
            }

            return no;
    }

    public static byte RegValueToGclkFreqN(byte regVal)
    {
       // Register value 3 reads as 4, and every other value passes through unchanged, so 2 gives
       // 2.
       return (byte)(regVal == 3 ? 4 : regVal);
    }


    public static void IReplacecbbData(byte[] data, Nova.DMLayer.Object.ScanBoard.ReceiverCard receiverCard)
    {
      // Nothing is written unless the buffer has at least 1016 bytes and a card is given. Every
      // write changes the caller's buffer in place.
      if (data != null && data.Length >= 1016 && receiverCard != null)
      {
        var temp
         = new SupportFrequency2_1.Chip_ICND2169_ND_Calculator();
        var crd = receiverCard.ConstData.CapabilityParam;
        data[56] = 0;
        // Each 16-bit value is written at two separate offsets, low byte first.
        SetUshortValue(data, 62, (ushort)(crd.ShiftUnitCount));
        SetUshortValue(data, 76, (ushort)(crd.ShiftUnitCount));

        SetUshortValue(data, 91, (ushort)(crd.TotalGclkUintCountPerScan));
        SetUshortValue(data, 111, (ushort)(crd.TotalGclkUintCountPerScan));

        int count = temp.GetLineOpUnitNumPerScan(receiverCard);

        SetUshortValue(data, 93, (ushort)(count));

        SetUshortValue(data, 105, (ushort)(count));
        data[123] = 0x2d;
        //(0x15, 30-0x86)  - 31  Shift data write behind stb
        data[134] = (byte)(1);
        data[140] = (byte)(7); //0111
        //(0x1f, 28-0x9f) - 63
        data[159] = (byte)crd.DclkUnitCycle;
        //0xa1
        data[161] = (byte)(0);
        //0xa4
        data[164] = (byte)(0);
        //0xa6
        data[166] = (byte)(0);
        //0xa7
        data[167] = (byte)(0);
        //0xa8
        data[168] = (byte)(0);
        //0xa9

        data[169] = (byte)(1);

        if (Common.Params.ConstFunctionList.Instance.IsSupportScanP615)
        {
          // Setting 32768 turns on the top bit. For example, ShiftUnitCount 10 gives 49 + 50 +
          // 32768 = 32867 = 0x8063, so 0x63 goes to byte 179 and 0x80 to byte 180.
          UInt32 value =(UInt32)( 49 + ((5) * (crd.ShiftUnitCount)) + 32768);
          SetUshortValue(data,179, (ushort)value);
        }

      }
    }

    /// <summary>
    /// Little-endian: 0x1234 puts 0x34 at offset and 0x12 at offset+1. The caller must make sure
    /// offset+1 is inside the array.
    /// </summary>
    private static void SetUshortValue(byte[] data, int offset, ushort value)
    {
      data[offset] = (byte)value;
      data[offset + 1] = (byte)(value >> 8);
    }


    public static void SetBadPointRegiser(Nova.DMLayer.Object.ScanBoard.ReceiverCard receiverCard)
    {
      // Returns early when the card, its ConstData or ChipRegisterBadPoint is null, or when
      // ChipRegisterBadPoint has fewer than 16 entries. The row list built below also has 16 rows.
      if (receiverCard?.ConstData?.ChipRegisterBadPoint == null || receiverCard.ConstData.ChipRegisterBadPoint.Length<16)
      {
        return;
      }
      // Each call replaces these arrays with new ones rather than editing the existing ones.
      receiverCard.Scanboard02Info.FirstConfigRegister = new short[] { 0xaa, 0xaa, 0xaa, 0x00 };

      receiverCard.Scanboard02Info.SecondConfigRegister = new short[] { 0x1aa, 0x1aa, 0x1aa, 0x00 };


        receiverCard.Scanboard02Info.FifthConfigRegister = new short[] { 0x55, 0x55, 0x55 };
        receiverCard.Scanboard02Info.SixthConfigRegister = new short[] { 0x155, 0x155, 0x155 };


        ChipCommon.Helper.WriteRegisterHelper.ConvertByteArraysToRegValueGroups(receiverCard.ConstData.ChipRegisterBadPoint, GetBadPointRegisterData());

    }

    public static List<byte[]> GetBadPointRegisterData()
    {
      // Reads the shared CommonConstValue receiver card, not the card passed to
      // SetBadPointRegiser. It indexes ChipRegisterGroups up to 26, so that array needs at least
      // 27 entries.
      var crd = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData;
            List<byte[]> result = new List<byte[]>();
            // Every row has 8 bytes: three byte pairs followed by two zero bytes.
            result.Add(new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 });
            result.Add(new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 });
            // Bits 7..0 of VRed from groups 2, 3 and 4, each paired with 0x1c.
            result.Add(new byte[] { (byte)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(crd.ChipRegisterGroups[2].VRed, 7, 0),0x1c, (byte)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(crd.ChipRegisterGroups[3].VRed, 7, 0),0x1c, (byte)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(crd.ChipRegisterGroups[4].VRed, 7, 0),0x1c,0x00,0x00});
            result.Add(new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 });
            result.Add(new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 });

            result.Add(new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 });
            result.Add(new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 });
            result.Add(new byte[] { 0x01, 0x16, 0x01, 0x16, 0x01, 0x16, 0x00, 0x00 });
            result.Add(new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 });
            result.Add(new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 });

            result.Add(new byte[] { 0xaa, 0x00, 0xaa, 0x00, 0xaa, 0x00, 0x00, 0x00 });
            result.Add(new byte[] { 0xaa, 0x01, 0xaa, 0x01, 0xaa, 0x01, 0x00, 0x00 });
            result.Add(new byte[] { 0x02, 0x16, 0x02, 0x16, 0x02, 0x16, 0x00, 0x00 });
            // Bits 7..0 of group 26's Red, Green and Blue, each paired with 0x1c.
            result.Add(new byte[] { (byte)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(crd.ChipRegisterGroups[26].Red, 7, 0),0x1c, (byte)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(crd.ChipRegisterGroups[26].Green, 7, 0),0x1c, (byte)Nova.PDLayer.Plugins.ChipCommon.UIntOperation.GetBitsValue(crd.ChipRegisterGroups[26].Blue, 7, 0),0x1c,0x00,0x00});
            result.Add(new byte[] { 0x55, 0x00, 0x55, 0x00, 0x55, 0x00, 0x00, 0x00 });
            result.Add(new byte[] { 0x55, 0x01, 0x55, 0x01, 0x55, 0x01, 0x00, 0x00 });
            return result;
    }

  }
}
