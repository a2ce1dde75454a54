// Stand-in for ZXing's Unity reader: decodes Unity Color32 pixels (rows bottom-up) with ZXing.Net.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public Result Decode(Color32[] pixels, int width, int height) =>
            Decode(Texture2D.Bytes(pixels, width, height, 4), width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
    }
}
