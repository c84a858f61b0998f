/*
 * Holds an id and a display name for each of three features as string constants. Because they are
 * const, their values are copied into calling assemblies at build time.
 */
namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 功能特性常量
    /// </summary>
    public class FeatureConst
    {
        /// <summary>
        /// 外卖订单管理
        /// </summary>
        public const string WMDDGLFeatureId = "CY_WMDDGL";
        public const string WMDDGLFeatureName = "外卖订单管理";

        /// <summary>
        /// 配送路线管理
        /// </summary>
        public const string PSLXGLFeatureId = "CY_PSLXGL";
        public const string PSLXGLFeatureName = "配送路线管理";

       
        /// <summary>
        /// 团餐订货特性
        /// </summary>
        public const string TCDHTXFeatureId = "CY_TCDHTX";
        public const string TCDHTXFeatureName = "团餐订货特性";

    }
}
