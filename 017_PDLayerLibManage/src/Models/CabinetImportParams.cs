/*
 * Carries the working data of a cabinet import: name entries with two optional byte arrays each,
 * split into same-name and no-same-name lists, plus name lists for successful and failed imports
 * and scan imports. Dispose clears all six collections and then sets them to null, so reading them
 * after Dispose yields null.
 */
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using System;
using System.Collections.Generic;
using System.Linq;
using ChipCommon;
using Nova.DMLayer.Object.CabinetConstruction;


namespace PDLayer.LibManage.Models
{
    public class CabinetImportParams: IDisposable
    {
        public void Dispose()
        {
            // Clearing before nulling also empties any list a caller still holds a reference to,
            // not only this object's reference.
            DicSameName.Clear();
            DicNoSameName.Clear();
            ListImportSuccess.Clear();
            ListImportScanSuccess.Clear();
            ListImportFiled.Clear();
            ListImportScanFailed.Clear();

            DicSameName = null;
            DicNoSameName = null;
            ListImportSuccess = null;
            ListImportScanSuccess = null;
            ListImportFiled = null;
            ListImportScanFailed = null;
            
        }

       public List<Tuple<string,byte[],byte[]>> CloneName(List<Tuple<string, byte[],byte[]>> names)
        {
            // Copies each byte array so the result shares no buffers with the input, while the
            // string is reused and a null array stays null; for example ("a", [1,2], null) becomes
            // a new tuple with a new [1,2] and null. A null input list throws from Select.
            return names.Select(item => new Tuple<string, byte[], byte[]>(item.Item1, item.Item2 != null ? (byte[])item.Item2.Clone() : null, item.Item3 != null ? (byte[])item.Item3.Clone() : null)).ToList();
        }

        public List<Tuple<string, byte[], byte[]>> DicSameName { get; set; } = new List<Tuple<string, byte[],byte[]>>();
        public List<Tuple<string, byte[], byte[]>> DicNoSameName { get; set; } = new List<Tuple<string, byte[], byte[]>>();

        public List<string> ListImportSuccess { get; set; } = new List<string>();
        public List<string> ListImportScanSuccess { get; set; } = new List<string>();

        public List<string> ListImportFiled { get; set; } = new List<string>();
        public List<string> ListImportScanFailed { get; set; } = new List<string>();
    }
}
