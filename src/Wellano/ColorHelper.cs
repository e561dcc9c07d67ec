using UnityEngine;

namespace Wellano
{
    public static class ColorHelper
    {
        /// <summary>
        /// 1 / 255
        /// Color.r,g,b,a は float で管理される.
        /// 内部処理は 0.0f ~ 1.0f で処理を行っているが,
        /// 公開している値は全て 0 ~ 255 なため.
        /// 
        ///     Hex アドレスから Color へ変換するために RGBA コンポーネントごとに根本的に除算する必要があるが,
        ///     除算は乗算に比べ重い処理のため予め算出した値で乗算するほうが良い.
        /// </summary>
        private const float INVERT_COLOR_MAX_VALUE = 1.0f / 255.0f;

        /// <summary>
        /// Hex to Color
        /// </summary>
        /// <param name="val">0xRRGGBBAA</param>
        public static Color HexToRGBA(uint val)
        {
            // Every channel, alpha included, is overwritten below, so the starting colour does not
            // matter.
            var color = Color.black;

            // Each channel is one byte scaled by 1/255. For example, a byte of 0x80 gives 128/255,
            // about 0.502.
            color.r = INVERT_COLOR_MAX_VALUE * ((val >> 24) & 0xFF);
            color.g = INVERT_COLOR_MAX_VALUE * ((val >> 16) & 0xFF);
            color.b = INVERT_COLOR_MAX_VALUE * ((val >> 8) & 0xFF);
            // Alpha is the lowest byte: 0xFF0000FF is opaque red, and 0xFF000000 is fully
            // transparent red.
            color.a = INVERT_COLOR_MAX_VALUE * ((val >> 0) & 0xFF);
            return color;
        }
    }
}
