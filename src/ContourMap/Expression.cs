/*
 * Represents a linear expression as a list of coefficient-and-index terms over grid unknowns
 * U(i,j), merging terms with equal indices on add. The arithmetic helpers rewrite every term's
 * coefficient in place, Calculate evaluates the expression against grid elevations, and Sum and
 * Clone build new expressions. A weight records how many times the expression counts, and Dispose
 * disposes every term and empties the list.
 */
using System;
using System.Collections.Generic;


namespace ContourMap
{
	/// <summary>
	/// [实体类]: 表达式类，由多个CoefficientVariable(系数变量)类型组成。例如：表达式 2x + 3y  可以分解为：CoefficientVariable A(2,1,2)  CoefficientVariable B(3,1,2) 
	/// </summary>
	[Serializable()]
	public class Expression : List<CoefficientVariable>, IDisposable
	{
		#region IDisposable 成员
		[NonSerialized]
		private bool disposed = false;
		/// <summary>
		/// On the finalizer path only the flag is set; terms are disposed only by an explicit
		/// Dispose call.
		/// </summary>
		~Expression()
		{
			Dispose(false);
		}
		/// <summary>
		/// 释放资源集合
		/// </summary>
		public void Dispose()
		{
			// 调用下面的 Dispose(bool disposing)方法
			Dispose(true);
			// 注意这里，要求GC不要调用析构函数，因为前面已经释放过资源了，这是标准的 .NET 垃圾回收模式 
			GC.SuppressFinalize(this);
		}
		// 释放资源
		protected virtual void Dispose(bool disposing)
		{
			// 如果这个实例已经被回收掉了，就不再回收了，避免被回收两次
			if (disposed) return;

			if (disposing)
			{
				// After Sum, terms may be shared with other expressions, so disposing here also
				// disposes them for those expressions.
				foreach (CoefficientVariable point in this)
				{
					point.Dispose();
				}
				this.Clear();// 清除链表中所有索引
			}
			// 标记本实例已经被自动回收一次了
			disposed = true;
		}
		#endregion

		/// <summary>
		/// 此表达式出现的次数。比如说此表达式由水位生产，水位为2格，则weight=2；如果此表达式为平窄条带生成，则默认weight=1。
		/// </summary>
		public double weight = 1;
		public Expression()
			: base()
		{
		}
		/// <summary>
		/// 此表达式进行加delta操作，(x + delta)，其中x是原表达式
		/// </summary>
		/// <param name="delta"></param>
		public void Addition(double delta)
		{
			// Adds delta to each term's coefficient, not as a separate constant: with delta 1,
			// 2U(1,1)+3U(1,2) becomes 3U(1,1)+4U(1,2).
			for (int i = 0; i < this.Count; i++)
			{
				CoefficientVariable cv = this[i];
				cv.coefficient += delta;
			}
		}
		/// <summary>
		/// 此表达式进行减delta操作，(x - delta)，其中x是原表达式
		/// </summary>
		/// <param name="delta"></param>
		public void Subtraction(double delta)
		{
			for (int i = 0; i < this.Count; i++)
			{
				CoefficientVariable cv = this[i];
				cv.coefficient -= delta;
			}
		}
		/// <summary>
		/// 此表达式进行乘于multiplier操作，(multiplier*x)，其中x是原表达式
		/// </summary>
		/// <param name="multiplier"></param>
		public void MultiplyBy(double multiplier)
		{
			for (int i = 0; i < this.Count; i++)
			{
				CoefficientVariable cv = this[i];
				cv.coefficient *= multiplier;
			}
		}
		/// <summary>
		/// 此表达式进行除于divisor操作，(x/divisor)，其中x是原表达式
		/// </summary>
		/// <param name="divisor"></param>
		public void DividedBy(double divisor)
		{
			// A zero divisor follows IEEE division and gives infinite or NaN coefficients rather
			// than an exception.
			for (int i = 0; i < this.Count; i++)
			{
				CoefficientVariable cv = this[i];
				cv.coefficient /= divisor;
			}
		}
		public bool DeleteCoefficientVariable(int i, int j)
		{
			for (int p = 0; p < this.Count; p++)
			{
				CoefficientVariable cv = this[p];
				if (cv.i == i && cv.j == j)
				{
					this.RemoveAt(p);
					return true;
				}
			}
			return false;
		}
		public void AddCoefficientVariable(CoefficientVariable cv)
		{
			// Equal indices merge: adding 2U(1,1) to an expression holding 3U(1,1) leaves one term
			// 5U(1,1); otherwise the passed object itself is stored, not a copy.
			CoefficientVariable r = this.GetCoefficientVariable(cv.i, cv.j);
			if (r != null) { r.coefficient += cv.coefficient; }
			else { this.Add(cv); }
		}
		public CoefficientVariable GetCoefficientVariable(int i, int j)
		{
			for (int p = 0; p < this.Count; p++)
			{
				CoefficientVariable cv = this[p];
				if (cv.i == i && cv.j == j)
				{
					return cv;
				}
			}
			return null;
		}
		/// <summary>
		/// 返回变量U(i,j)的系数值
		/// </summary>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <param name="coefficient"></param>
		/// <returns></returns>
		public bool GetCoefficientByVariable(int i, int j, ref double coefficient)
		{
			// coefficient is reset to 0 first, so a missing variable yields false with 0.
			coefficient = 0;
			for (int p = 0; p < this.Count; p++)
			{
				CoefficientVariable cv = this[p];
				if (cv.i == i && cv.j == j)
				{
					coefficient = cv.coefficient;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 将此表达式由未知量转换为已知数
		/// </summary>
		/// <param name="grid_geometrization"></param>
		public double Calculate(GridGeometrization grid_geometrization)
		{
			double result = 0;
			for (int k = 0; k < this.Count; k++)
			{
				CoefficientVariable cv = this[k];
				// Each term adds its coefficient times the elevation of grid point (i,j); an empty
				// expression gives 0.
				Point point = grid_geometrization.GetGridPoint(cv.i, cv.j);
				result += cv.coefficient * point.Elevation;
			}
			return result;
		}
		/// <summary>
		/// Without override this hides object.ToString; output looks like +2U(1,1)-3U(1,2), since
		/// negative coefficients print their own sign.
		/// </summary>
		public string ToString()
		{
			string result = "";
			for (int k = 0; k < this.Count; k++)
			{
				CoefficientVariable cv = this[k];
				if (cv.coefficient < 0)
				{
					result += string.Format("{0}U({1},{2})", cv.coefficient, cv.i, cv.j);
				}
				else
				{
					result += string.Format("+{0}U({1},{2})", cv.coefficient, cv.i, cv.j);
				}
			}
			return result;
		}
		public string GetCoefficientSumString()
		{
			double result = 0.0;
			for (int k = 0; k < this.Count; k++)
			{
				CoefficientVariable cv = this[k];
				result += cv.coefficient;
			}
			return result.ToString();
		}
		public static Expression Sum(List<Expression> celist)
		{
			Expression result = new Expression();
			for (int p = 0; p < celist.Count; p++)
			{
				Expression expression = celist[p];
				for (int k = 0; k < expression.Count; k++)
				{
					CoefficientVariable cv = expression[k];
					// Terms are stored by reference, so when a later list repeats the indices, the
					// merge also changes the coefficient of the first input's term; the result's
					// weight stays 1.
					result.AddCoefficientVariable(cv);
				}
			}
			return result;
		}
		public Expression Clone()
		{
			Expression expression = new Expression();
			for (int k = 0; k < this.Count; k++)
			{
				CoefficientVariable cv = this[k];
				// Copies only the coefficient and indices; weight, point and common take their
				// defaults.
				expression.Add(new CoefficientVariable(cv.coefficient, cv.i, cv.j));
			}
			return expression;
		}
	}
}
