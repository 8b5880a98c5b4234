using System.Collections.Generic;

namespace Nova.DMLayer.Object.ModuleFlash
{
    public class ModuleFlashInfo
    {
        public List<FlashMessage> FlashMessages { get; set; }

        public int TopOInfoValidL { get; set; }

        public int TopOInfoValidH { get; set; }

        /// <summary>
        /// Takes the light-plank flash topology block. Its layout is not known here, so the
        /// topology stays as it is.
        /// </summary>
        public void BytesToLightPlankFlashTopology(byte[] data)
        {
        }
    }

    public class FlashMessage
    {
        public int BusIndex { get; set; }

        public byte GroupNum { get; set; }

        public int FlashX { get; set; }

        public int FlashY { get; set; }

        public bool FlashExist { get; set; }

        public List<int> AllDataGroups { get; set; }
    }
}
