/*
 * Handler signature for PhotoEventManager's comment events; it receives a GlobalEventArgs carrying
 * the ObjectState and the gallery application ID.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public delegate void PhotoPostEventHandler(PhotoComment photoComment, GlobalEventArgs e);

}
