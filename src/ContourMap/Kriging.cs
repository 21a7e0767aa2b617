/*
 * Estimates an elevation for every grid node by ordinary kriging over the sample points. Start
 * walks the grid row by row, and for each node a SearchStrategy picks the reference points.
 * SetupAMatrix fills the system matrix from pairwise variogram values, SetupBMatrix fills the
 * right-hand side for that node, and Solve plus GetInterpolation turn the resulting weights into
 * an elevation. A and B are shared fields, so B must always be solved against the A built for the
 * same reference set.
 */
using System.Data;
using System.IO;
using MathNet.Numerics;
using Utilities.Geometry;

namespace ContourMap
{
  public class Kriging
  {
    public SamplingData sampling_data;
    public GridGeometrization grid_geometrization;
    private VariogramModels variogram_models;
    private MathNet.Numerics.LinearAlgebra.Matrix<double> A; //克里金方程组系数矩阵
    private MathNet.Numerics.LinearAlgebra.Matrix<double> B; //克里金方程组结果矩阵

    public Kriging()
    {
      sampling_data = new SamplingData();
      grid_geometrization = new GridGeometrization();
      variogram_models = new VariogramModels();
    }
    public Kriging(DataTable dataTable)
    {
      sampling_data = new SamplingData();
      sampling_data.Load(dataTable);
      grid_geometrization = new GridGeometrization();
      grid_geometrization.Initialize(sampling_data, null, 100, 100);
      variogram_models = new VariogramModels();
    }
    public Kriging(SamplingData sampling_data, GridGeometrization grid_geometrization)
    {
      this.sampling_data = sampling_data;
      this.grid_geometrization = grid_geometrization;
      variogram_models = new VariogramModels();
    }
    private void BatchCalculate()
    {
      SearchStrategy search_strategy = new SearchStrategy();
      search_strategy.Load(sampling_data,grid_geometrization);
      for (int j = 0; j < grid_geometrization.LineCount; j++)
      {
        for (int i = 0; i < grid_geometrization.ColumnCount; i++)
        {
          Point point = grid_geometrization.GetGridPoint(j, i);
          search_strategy.Calculate(point);
          // With eAll every node uses the same reference points, so A is built once at the first
          // node and then reused. Other strategies can pick different points for each node, so A
          // is rebuilt every time.
          if (search_strategy.search_strategy == SearchStrategy.SEARCHSTRATEGY.eAll)
          {
            if (j == 0 && i == 0)
            {
              SetupAMatrix(search_strategy);
            }
          }
          else
          {
            SetupAMatrix(search_strategy);
          }
          SingleCalculate(point, search_strategy);
        }
      }
    }
    public void Start()
    {
      BatchCalculate(); //批量计算

    }
    private void SingleCalculate(Point point, SearchStrategy search_strategy)
    {
      SetupBMatrix(point, search_strategy);  //创建B矩阵
      MathNet.Numerics.LinearAlgebra.Matrix<double> results = Solve(); //解矩阵方程组
      point.Elevation = GetInterpolation(results, search_strategy);  //插值算法
    }
    /// <summary>
    /// Sums each reference point's elevation times its weight from the solution column. The
    /// solution has one more row than there are reference points, and that last row is not read.
    /// Weights 0.25 and 0.75 on elevations 10 and 20 give 2.5 + 15 = 17.5.
    /// </summary>
    private double GetInterpolation(MathNet.Numerics.LinearAlgebra.Matrix<double> x, SearchStrategy search_strategy)
    {
      double r = 0;
      for (int i = 0; i < search_strategy.GetReferencePointCount(); i++)
      {
        Point p = search_strategy.GetReferencePointByIndex(i);
        double v = x[i, 0];
        r = r + p.Elevation * v;
      }
      return r;
    }
    /// <summary>
    /// For n reference points, A is (n+1) by (n+1). Entry [j,i] is the variogram of points j and i,
    /// the last row and column hold 1, and the corner holds 0. With 3 points, rows and columns 0 to
    /// 2 hold variogram values and A[3,3] is 0.
    /// </summary>
    private void SetupAMatrix(SearchStrategy search_strategy)
    {
      int t_count = search_strategy.GetReferencePointCount();
      A = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(t_count + 1, t_count + 1); //创建A矩阵
      for (int j = 0; j < t_count + 1; j++) //矩阵行
      {
        for (int i = 0; i < t_count + 1; i++) //矩阵列
        {
          if ((i == t_count) || (j == t_count))
          {
            A[j, i] = 1; //这里应是1
            if (i == t_count && j == t_count) A[j, i] = 0;
          }
          else
          {
            Point v1 = search_strategy.GetReferencePointByIndex(j);
            Point v2 = search_strategy.GetReferencePointByIndex(i);
            double r = Calculate(v1, v2);
            A[j, i] = r;
          }
        }
      }
    }
    private void SetupBMatrix(Point point, SearchStrategy search_strategy)
    {
      //计算并设置B矩阵
      int t_count = search_strategy.GetReferencePointCount();
      B = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(t_count + 1, 1); //创建B矩阵
      //得到B矩阵
      for (int j = 0; j < t_count + 1; j++) //矩阵行
      {
        // The last row pairs with the row of 1s in A, so the solved weights w0 to w(n-1) must
        // satisfy w0 + ... + w(n-1) = 1.
        if (j == t_count)
        {
          B[j, 0] = 1;
        }
        else
        {
          Point v1 = search_strategy.GetReferencePointByIndex(j);
          double r = Calculate(v1, point);
          B[j, 0] = r;
        }
      }
    }

    

    /// <summary>
    /// Solves A x = B for the current node, and the result is an (n+1) by 1 matrix.
    /// </summary>
    private MathNet.Numerics.LinearAlgebra.Matrix<double> Solve()
    {
      return A.Solve(B);
    }
    /// <summary>
    /// Gives the variogram value for the distance between two points. Only the linear model is
    /// evaluated, and any other setting gives 0 for every pair.
    /// </summary>
    private double Calculate(Point p1, Point p2)
    {
      double d = Lines.TwoPointDistance(p1, p2);
      if (variogram_models.variogram == VariogramModels.VARIOGRAM.eLinear)
      {
        return variogram_models.Linear(d);
      }
      return 0;
    }

    #region 其他
    /// <summary>
    /// Writes the samples and then two grid sections to one file, closing the writer at the end.
    /// </summary>
    public void Export(string filename)
    {
      StreamWriter sw = new StreamWriter(filename);
      sampling_data.Export(sw);
      grid_geometrization.Export1(sw);
      grid_geometrization.Export2(sw);
      sw.Close();
    }
    #endregion
  }
}
