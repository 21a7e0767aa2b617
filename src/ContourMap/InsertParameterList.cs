/*
 * Keeps a list of InsertParameter items; explicit disposal disposes each item and then empties the
 * list.
 */
using System;
using System.Collections.Generic;

namespace ContourMap
{
	[Serializable()]
	public class InsertParameterList : List<InsertParameter> , IDisposable
	{
		#region IDisposable 成员
		[NonSerialized]
		private bool disposed = false;
		~InsertParameterList()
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

			// The finalizer path skips the items and only sets the flag, and a second Dispose
			// returns at the flag check.
			if (disposing)
			{
				foreach (InsertParameter point in this)
				{
					point.Dispose();
				}
				this.Clear();// 清除链表中所有索引
			}
			// 标记本实例已经被自动回收一次了
			disposed = true;
		}
		#endregion


	}
}
