using System;
using Units;
namespace Units
{
    internal class UnitConverter
    {
        /// <summary>
        /// 毫米转换为Pix(像素)
        /// </summary>
        /// <param name="millimeter">待转换的毫米数</param>
        /// <returns>pix</returns>
        internal static int MillimetersToHundredthsInch(float millimeter)
        {
            // Returns hundredths of an inch, e.g. 10 mm * 100 / 25.4 = 39.37, which rounds to 39.
            int pix = RoundToInt(millimeter * 100 / 25.4f);            //100息为dpi,25.4mm（毫米）=1inch（英寸）  
            return pix;
        }
        /// <summary>
        /// 毫米转换为Pix(像素)
        /// </summary>
        /// <param name="millimeter">待转换的毫米数</param>
        /// <returns>pix</returns>
        internal static int DoubleMillimetersToHundredths(double millimeter)
        {
            // 25.4f is widened to double here, so the divisor is the float value of 25.4.
            int pix = RoundDoubleToInt(millimeter * 100 / 25.4f);            //100息为dpi,25.4mm（毫米）=1inch（英寸）  

            return pix;
        }
        /// <summary>
        /// 计算 dpi 与 Pix(像素) 的比值
        /// </summary>
        /// <param name="px">Pix像素</param>
        /// <param name="dpi">系统设置dpi</param>
        /// <returns></returns>
        internal static float ComputeRatio(float px, int dpi)
        {
            // Float division, so px = 0 gives infinity rather than throwing; e.g. dpi 96, px 48
            // gives 2.
            float inch = dpi / px;
            return inch;
        }
        /// <summary>
        /// 比值乘以25.4
        /// </summary>
        /// <param name="px">Pix像素</param>
        /// <param name="dpi">系统设置dpi值</param>
        /// <returns>mm</returns>
        internal static float ToMillimeters(float px, int dpi)
        {
            // e.g. px 96 at 96 dpi gives a ratio of 1, so 25.4.
            float mm = GetRatio(px, dpi) * 25.4f;          //25.4mm（毫米）=1inch（英寸）  
            return mm;
        }
        /// <summary>
        /// 比值乘以100
        /// </summary>
        /// <param name="px">Pix像素</param>
        /// <param name="dpi">系统设置dpi值</param>
        /// <returns></returns>
        internal static float ToHundredths(float px, int dpi)
        {
            float mm = GetRatio(px, dpi) * 100;
            return mm;
        }
        /// <summary>
        /// 毫米转换为Pix(像素)
        /// </summary>
        /// <param name="millimeter">待转换的毫米数</param>
        /// <param name="dpi">dpi值</param>
        /// <returns>pix</returns>
        internal static int ScaleToInt(float millimeter, int dpi)
        {
            // e.g. 10 mm at 300 dpi gives 118.11, which rounds to 118.
            int pix = RoundDoubleToInt(dpi / 25.4 * millimeter);//25.4mm（毫米）=1inch（英寸）  
            return pix;
        }
        /// <summary>
        /// 毫米转换为Pix(像素)
        /// </summary>
        /// <param name="millimeter">待转换的毫米数</param>
        /// <param name="dpi">dpi值</param>
        /// <returns>pix</returns>
        internal static int MultiplyToInt(float millimeter, float dpi)
        {
            int pix = RoundDoubleToInt(dpi / 25.4 * millimeter);//25.4mm（毫米）=1inch（英寸）  
            return pix;
        }
        /// <summary>
        /// 毫米转换为Pix(像素)
        /// </summary>
        /// <param name="millimeter">待转换的毫米数</param>
        /// <param name="dpi">dpi值</param>
        /// <returns>pix</returns>
        internal static float ScaleFromMillimeters(float millimeter, int dpi)
        {
            float pix = dpi / 25.4f * millimeter;
            return pix;
        }
        internal static int RoundToInt(float value)
        {
            // Rounds halves to even (2.5 gives 2, 3.5 gives 4). Throws OverflowException for NaN
            // or values outside the int range.
            return System.Convert.ToInt32(value);
        }
        internal static int RoundDoubleToInt(double value)
        {
            return System.Convert.ToInt32(value);
        }
        internal static float GetRatio(float px, int dpi)
        {
            return ComputeRatio(px, dpi);
        }
    }
}
