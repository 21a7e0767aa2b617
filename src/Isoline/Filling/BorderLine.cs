/*
 * Holds one directed segment between two border points and a used flag that starts false.
 */
namespace Isoline.Filling
{
    public class BorderLine
    {
        public BorderPoint start_point, end_point;
        public bool used;

        public BorderLine(BorderPoint start_point, BorderPoint end_point)
        {
            this.used = false;
            this.start_point = start_point;
            this.end_point = end_point;
        }
    }
}
