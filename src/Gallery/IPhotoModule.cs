namespace DalroNia.Gallery {
	using System.Xml;
	
	
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	

    /// <summary>
	/// IPhotoModule Interface
	/// </summary>
	public interface IPhotoModule
	{
		
		#region Methods 
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		void Init(PhotoEventManager em, XmlNode node);
		
		#endregion
		
		
	}
}
