/*
 * Evaluates a semivariogram at lag distance h, either linear or spherical with nugget C0,
 * contribution C and range a.
 */
namespace ContourMap
{
    /// <summary>
    /// VariogramModels 变差函数模型，目前已实现了线性和球型块金效应模型
    /// </summary>
    internal class VariogramModels
    {
        public enum VARIOGRAM { eLinear, eSphere }
        public VariogramModels.VARIOGRAM variogram;
        public double C0, C;
        /// <summary>
        /// 变差函数的变程
        /// </summary>
        public double a;

        public VariogramModels()
        {
            variogram = VARIOGRAM.eLinear;
            C0 = 1.0;
            C = 1.0;
            a = 10.0;
        }


        /// <summary>
        /// Assigns scale to C and length to C0; the range a keeps its value, which is 10 from the
        /// constructor unless changed elsewhere.
        /// </summary>
        public void SetParameter(VARIOGRAM variogram, double scale, double length)
        {
            this.variogram = variogram;
            this.C = scale;
            this.C0 = length;
        }
        /// <summary>
        /// 线性模型
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public double Linear(double h)
        {
            // Uses only C; C0 and a play no part here.
            return C * h;
        }
        /// <summary>
        /// 球型理论模型，又叫块金效应模型
        /// 用在克里金插值中
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public double Sphere(double h)
        {
            double aa, hh;
            if (h == 0)
            {
                // Exactly zero lag gives 0, while any small positive h already gives about C0, so
                // the curve jumps by the nugget at the origin.
                return 0;
            }
            else
            {
                if (h > a)
                {
                    return C0 + C;
                }
                else
                {
                    aa = System.Math.Pow(a, 3);
                    hh = System.Math.Pow(h, 3);
                    // For 0 < h ≤ a. Example with the defaults C0=1, C=1, a=10 and h=5: 1.5·0.5 −
                    // 0.5·0.125 = 0.6875, giving 1.6875. At h = a the bracket equals 1, matching
                    // the C0 + C plateau.
                    return C0 + C * (3.0 / 2.0 * h / a - 0.5 * hh / aa);
                }
            }
        }
    }
}
