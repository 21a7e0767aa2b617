namespace renvofen.micaps3 {
    /// <summary>
    /// 定义颜色类
    /// </summary>
    /// <remarks>
    /// 颜色类
    /// </remarks>
    internal struct TColor<T> {
        /// <summary>
        /// Alpha comes first; no channel range is enforced, T decides it.
        /// </summary>
        public T A;
        public T R;
        public T G;
        public T B;
    }
}
