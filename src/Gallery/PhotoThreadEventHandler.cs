/*
 * Handler signature for PhotoEventManager's four photo-thread events; it is called with the photo
 * and a GlobalEventArgs.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public delegate void PhotoThreadEventHandler(Photo photo, GlobalEventArgs e);

}
