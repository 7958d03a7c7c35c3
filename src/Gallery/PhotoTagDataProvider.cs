using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Gallery
{
	/// <summary>
	/// 照片Tag相关的 Data Provider 引用类
	/// </summary>
    public abstract class PhotoTagDataProvider : UserTagDataProvider
	{
        /// <summary>
        /// Name used to look up the concrete provider type in the provider configuration.
        /// </summary>
        public readonly static string PhotoTagDataProviderName = "PhotoTagDataProvider";
		static private PhotoTagDataProvider _defaultInstance = null;

		#region Access Methods

		/// <summary>
		/// 取得相关的 Data Provider、Provider 实例
		/// </summary>
		static PhotoTagDataProvider() 
		{
			// A static constructor runs once, before first use, so Instance never builds a second
			// provider.
			CreateDefaultCommonProvider();
		}
		/// <summary>
		/// 取得相关的 Data Provider 实例
		/// </summary>
        public static PhotoTagDataProvider Instance() 
		{
			return _defaultInstance;
		}
		/// <summary>
		/// 创建本 Data Provider 实例
		/// </summary>
		static private void CreateDefaultCommonProvider() 
		{			
		    PRIBENIXConfig config = PRIBENIXConfig.Instance();		
		    Provider settings = config.Providers[PhotoTagDataProviderName];
			// If the configured type isn't a PhotoTagDataProvider, "as" yields null, and Instance
			// then returns null.
			_defaultInstance = DataProviders.CreateInstance(settings) as PhotoTagDataProvider;
		}
		#endregion // Access Methods

		protected PhotoTagDataProvider() : base() {}		
	}
}
