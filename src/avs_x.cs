/*
 * Decodes an uncompressed ARGB image file into a WPF BitmapImage. The file begins with an 8-byte
 * header holding the width and height, followed by 4 bytes per pixel. readAVS_X_File opens the
 * file once in AVSxHeader to get the dimensions and then again in readData, which checks the size
 * and splits the pixels into four channel arrays. bmpFromBinaryARGB packs those arrays into a GDI+
 * bitmap and hands it to WPF through a PNG stream.
 */
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using pcx_reader.tools;

namespace pcx_reader.decoders
{
    class avs_x
    {
        /// <summary>
        /// These values are not checked here, so they may be zero or negative; readData checks them
        /// before allocating anything.
        /// </summary>
        private struct AVS_X_Header
        {
            public int Width;
            public int Height;
        }

        private AVS_X_Header AVSxHeader(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            // Disposing the BinaryReader also closes the FileStream it wraps, so the file is
            // released before readData opens it again.
            using (BinaryReader binReader = new BinaryReader(fs))
            {
                BinaryEndian binEnd = new BinaryEndian();

                AVS_X_Header _bmHeader = new AVS_X_Header();

                binReader.BaseStream.Seek(0, SeekOrigin.Begin);
                // Both dimensions are 4-byte big-endian values at offsets 0 and 4.
                _bmHeader.Width = binEnd.combine(binReader, 4, BinaryEndian.ByteOrder.BigEndian);
                _bmHeader.Height = binEnd.combine(binReader, 4, BinaryEndian.ByteOrder.BigEndian);

                return _bmHeader;
            }
        }

        public BitmapImage readAVS_X_File(string fname)
        {
            AVS_X_Header _header = AVSxHeader(fname);

            byte[] pixelDataA, pixelDataR, pixelDataG, pixelDataB;

            readData(fname, _header.Width, _header.Height, out pixelDataA, out pixelDataR, out pixelDataG, out pixelDataB);

            return bmpFromBinaryARGB(_header.Width, _header.Height, pixelDataA, pixelDataR, pixelDataG, pixelDataB);
        }

        private void readData(string fname, int width, int height, out byte[] pixelDataA, out byte[] pixelDataR, out byte[] pixelDataG, out byte[] pixelDataB)
        {
            FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
            using (BinaryReader b = new BinaryReader(fs))
            {
                // The long cast keeps width*height*4 from overflowing int. For example, a 100x50
                // image needs 20000 pixel bytes, so the file must be at least 20008 bytes long.
                // Trailing extra bytes are accepted and ignored.
                if (width <= 0 || height <= 0 || (long)width * height * 4 > b.BaseStream.Length - 8)
                    throw new InvalidDataException("Image dimensions do not match the file size.");

                // пропускаем  заголовок
                b.BaseStream.Position = 8;
                pixelDataA = new byte[width * height];
                pixelDataR = new byte[width * height];
                pixelDataG = new byte[width * height];
                pixelDataB = new byte[width * height];
                // Each pixel is 4 consecutive bytes in A, R, G, B order, and pixel i fills index i
                // of every channel array. The arrays therefore hold rows top to bottom, in the
                // order they appear in the file.
                for (int i = 0; i < height * width; i++)
                {
                    pixelDataA[i] = b.ReadByte();
                    pixelDataR[i] = b.ReadByte();
                    pixelDataG[i] = b.ReadByte();
                    pixelDataB[i] = b.ReadByte();
                   
                }
               
            }
        }
        private unsafe BitmapImage bmpFromBinaryARGB(int width, int height, byte[] pixelsA, byte[] pixelsR, byte[] pixelsG, byte[] pixelsB)
        {
            Bitmap image = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            System.Drawing.Imaging.BitmapData bmd = image.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height),
                 System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
            int position = 0;

            for (int y = 0; y < bmd.Height; y++)
            {
                // Rows are addressed through Stride, not width*4, because GDI+ may pad each row.
                // The position counter carries on across rows, so the byte at x comes from pixel
                // y*width + x/4.
                byte* row = (byte*)bmd.Scan0 + (y * bmd.Stride);

                // 32-bit ARGB: 4 bytes per pixel, stored as B, G, R, A
                for (int x = 0; x < bmd.Width *4; x+=4)
                {
                    row[x+3] = pixelsA[position];
                    row[x+2] = pixelsR[position];
                    row[x+1] = pixelsG[position];
                    row[x + 0] = pixelsB[position];
                    position++;
                }
            }
            image.UnlockBits(bmd);

            MemoryStream ms = new MemoryStream();
            // Saving as PNG and reloading through a stream hands the pixels to WPF, which cannot
            // use the GDI+ Bitmap directly; PNG keeps the alpha that a 32-bit BMP would drop.
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            image.Dispose();
            // The stream must be rewound to the start after saving, or BitmapImage would begin
            // reading at the end and find no image data.
            ms.Position = 0;
            BitmapImage bmpImg = new BitmapImage();
            bmpImg.BeginInit();
            bmpImg.StreamSource = ms;
            bmpImg.EndInit();

            return bmpImg;
        }
    }
}
