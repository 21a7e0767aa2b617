/*
 * Interpolates elevations at grid nodes by ordinary kriging: samples are loaded into SamplingData,
 * GridGeometrization lays out the grid, and for each node a search strategy picks reference
 * samples. From those, a matrix of variogram values between reference points bordered by ones and
 * a vector of variogram values to the node are built and solved, and the resulting weights average
 * the reference elevations. A and B are shared fields, so SetupAMatrix must have run for the same
 * reference set before Solve.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using Isoline.Geometry;

namespace Isoline.Gridding
{
    public class VariogramModels
    {
        public enum VARIOGRAM { eLinear = 0, eSphere = 1 };
        public VARIOGRAM variogram;
        public float C0;
        public float C;
        public float a;

        public VariogramModels()
        {
            variogram = VARIOGRAM.eLinear;
            C0 = 1.0f;
            C = 1;
            a = 10;
        }

        /// <summary>
        /// The scale goes to C and the length goes to C0; the range a keeps its current value.
        /// </summary>
        public void SetParameter(VARIOGRAM variogram, float scale, float length)
        {
            this.variogram = variogram;
            this.C = scale;
            this.C0 = length;
        }

        /// <summary>
        /// With the default C of 1 this returns the distance itself.
        /// </summary>
        public float Linear(float h)
        {
            return C * h;
        }

        /// <summary>
        /// Returns 0 at zero distance, the sill C0 + C beyond the range a, and the spherical curve
        /// in between; with the defaults C0 1, C 1 and a 10, h 5 gives 1 + 0.75 - 0.0625 = 1.6875.
        /// </summary>
        public float Sphere(float h)
        {
            float m, n;
            if (h != 0)
            {
                if (h > a) return (C0 + C);
                else
                {
                    m = (float)Math.Pow(a, 3);
                    n = (float)Math.Pow(h, 3);
                    return (float)(C0 + C * (1.5f * h / a - 0.5f * n / m));
                }
            }
            else
                return 0;
        }
    }

    public class Kriging
    {
        public SamplingData sampling_data;
        public GridGeometrization grid_geometrization;
        public VariogramModels variogram_models;

        public Matrix A;
        public Matrix B;

        public Kriging()
        {
            sampling_data = new SamplingData();
            grid_geometrization = new GridGeometrization();
            variogram_models = new VariogramModels();
        }

        public Kriging(string filename)
        {
            sampling_data = new SamplingData();
            sampling_data.Load(filename);
            grid_geometrization = new GridGeometrization();
            grid_geometrization.Geometrization(sampling_data);
            variogram_models = new VariogramModels();
        }

        public Kriging(System.Data.DataTable dataTable)
        {
            sampling_data = new SamplingData();
            sampling_data.Load(dataTable);
            grid_geometrization = new GridGeometrization();
            grid_geometrization.Geometrization(sampling_data);
            variogram_models = new VariogramModels();
        }

        /// <summary>
        /// 进行流程用的函数
        /// </summary>
        public void BatchCalculate()
        {
            // One search strategy is reused for every node; its Calculate call fills the reference
            // points for the current node before any matrix is built.
            SearchStrategy search_strategy = new SearchStrategy(sampling_data, grid_geometrization);
            for (int i = 0; i < grid_geometrization.xLineCount; ++ i)
            {
                for (int j = 0; j < grid_geometrization.yLineCount; ++ j)
                {
                    Point point = grid_geometrization.GetGridPosition(i, j);
                    search_strategy.Calculate(point);
                    // With eAll, A is built at the first node only and reused for all later nodes,
                    // which is correct only while the reference set stays the same; every other
                    // strategy rebuilds A at each node.
                    if(search_strategy.search_strategy == SearchStrategy.SEARCHSTRATEGY.eAll)
                    {
                        if(i == 0 && j == 0) SetupAMatrix(search_strategy);
                    }
                    else
                    {
                        SetupAMatrix(search_strategy);
                    }
                    SingleCalculate(point, search_strategy);
                }
            }
        }

        /// <summary>
        /// B is rebuilt for each point while A is taken as it stands, and the result is stored in
        /// the elevation of the passed point.
        /// </summary>
        public void SingleCalculate(Point point, SearchStrategy search_strategy)
        {
            float elevation;
            SetupBMatrix(point, search_strategy);
            Matrix X = Solve();
            elevation = GetInterpolation(X, search_strategy);
            point.Elevation = elevation;
        }
        
        /// <summary>
        /// X holds one weight per reference point plus a last entry for the Lagrange multiplier;
        /// only the first n entries are used, so the estimate is the weighted sum of reference
        /// elevations.
        /// </summary>
        public float GetInterpolation(Matrix x, SearchStrategy search_strategy)
        {
            float sum = 0;
            for (int i = 0; i < search_strategy.GetReferencePointCount(); ++i)
            {
                Point point = search_strategy.GetReferencePointByIndex(i);
                float e = (float)x[i, 0];
                sum += point.Elevation * e;
            }
            return sum;
        }

        /// <summary>
        /// Builds an (n+1) by (n+1) system: the top-left n by n block holds the variogram value
        /// between reference points i and j, the last row and column are 1 and the corner is 0,
        /// which forces the weights to sum to 1. With two points 5 apart under the linear model
        /// with C 1, A is [[0,5,1],[5,0,1],[1,1,0]].
        /// </summary>
        public void SetupAMatrix(SearchStrategy search_strategy)
        {
            int number = search_strategy.GetReferencePointCount();
            A = new Matrix(number+1, number+1);
            for(int i = 0; i < number + 1; ++ i)
                for (int j = 0; j < number + 1; ++ j)
                {
                    if (i == number || j == number)
                    {
                        A[i, j] = 1;
                        if (i == number && j == number) A[i, j] = 0;
                    }
                    else
                    {
                        Point first_point = search_strategy.GetReferencePointByIndex(i);
                        Point second_point = search_strategy.GetReferencePointByIndex(j);
                        float distance = Calculate(first_point, second_point);
                        A[i, j] = distance;                        
                    }
                }
        }

        /// <summary>
        /// Mirrors the bordered layout of A: entry i is the variogram value from reference point i
        /// to the target and the last entry is 1 for the sum-of-weights row, so its size must match
        /// the A built for the same reference count.
        /// </summary>
        public void SetupBMatrix(Point point, SearchStrategy search_strategy)
        {   
            int number = search_strategy.GetReferencePointCount();
            B = new Matrix(number + 1, 1);
            for(int i = 0; i < number + 1; ++ i)
            {
                if (i == number)
                {
                    B[i, 0] = 1;
                }
                else
                {
                    Point reference_point = search_strategy.GetReferencePointByIndex(i);
                    float distance = Calculate(reference_point, point);
                    B[i, 0] = distance;
                }
            }
        }

        /// <summary>
        /// Solves A·X = B; two reference points at the same coordinates give identical rows in A,
        /// which is why SamplingData rejects duplicates.
        /// </summary>
        public Matrix Solve()
        {
            return A.Solve(B);
        }

        /// <summary>
        /// Evaluates the chosen variogram model, linear or sphere.
        /// </summary>
        public float Calculate(Point p1, Point p2)
        {
            float distance = GetDistance(p1, p2);
            switch (variogram_models.variogram)
            {
                case VariogramModels.VARIOGRAM.eLinear:
                    return variogram_models.Linear(distance);
                case VariogramModels.VARIOGRAM.eSphere:
                    return variogram_models.Sphere(distance);
            }
            // Any other model value yields 0.
            return 0;
        }

        /// <summary>
        /// Plain Euclidean distance in the XY plane, so (0,0) to (3,4) gives 5; elevation is
        /// ignored.
        /// </summary>
        public static float GetDistance(Point p1, Point p2)
        {
            double a = Math.Pow(p1.X - p2.X, 2);
            double b = Math.Pow(p1.Y - p2.Y, 2);
            return (float)Math.Sqrt(a + b);
        }

        /// <summary>
        /// Writes the sampling points, which end with a blank line, then both grid sections into
        /// one file, and closes the writer at the end.
        /// </summary>
        public void Export(string filename)
        {
            System.IO.StreamWriter stream_writer = new System.IO.StreamWriter(filename);
            sampling_data.Export(stream_writer);
            grid_geometrization.Export1(stream_writer);
            grid_geometrization.Export2(stream_writer);
            stream_writer.Close();
        }
    }
}
