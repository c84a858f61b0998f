namespace IxbeNo.DE.Core
{
    /// <summary>
    /// Extension methods on object, so they appear on every type in this namespace.
    /// </summary>
    public static class CLRExt
    {
        /// <summary>
        /// 字符串包装成SQL含查询的字符串常为NOT IN 和IN 包装
        /// </summary>
        /// <param name="inputStr">传入字符串，常为Table或View中列名</param>
        /// <returns>结果：,Name,格式</returns>
        public static string WrapString(this object inputStr)
        {
            // Surrounds the value with commas so a whole-item match in a comma list works.
            // Example: 12 gives ",12,", which does not match inside ",112,". Null gives ",,".
            return $",{inputStr},";
        }
    }
}
