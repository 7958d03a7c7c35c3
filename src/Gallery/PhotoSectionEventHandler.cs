/*
 * Handler signature for PhotoEventManager's before- and after-section-change events; it is called
 * with the section and a GlobalEventArgs.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public delegate void PhotoSectionEventHandler(PhotoSection photoSection, GlobalEventArgs e);

}
