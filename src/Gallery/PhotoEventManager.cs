namespace DalroNia.Gallery {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Xml;
	
	
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	
	/// <summary>
	/// PhotoEventManager Class
	/// </summary>
	public class PhotoEventManager
	{
		
		#region Private Fields

		/// <summary>
		/// One cache shared by every caller; it holds the single manager under a fixed key.
		/// </summary>
		private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Gallery());

		/// <summary>
		/// Lock object that serialises building the manager, so only one thread constructs and
		/// caches it.
		/// </summary>
		private static readonly object sync = new object();
		
		/// <summary>EventKey for BeforePhotoThreadChange event.</summary>
		private static object EventKey_BeforePhotoThreadChange = new object();
		
		/// <summary>EventKey for AfterPhotoThreadChange event.</summary>
		private static object EventKey_AfterPhotoThreadChange = new object();
		
		/// <summary>EventKey for AfterPhotoThreadSetEssential event.</summary>
		private static object EventKey_AfterPhotoThreadSetEssential = new object();
		
		/// <summary>EventKey for AfterPhotoThreadSetSticky event.</summary>
		private static object EventKey_AfterPhotoThreadSetSticky = new object();
		
		/// <summary>EventKey for BeforePhotoPostChange event.</summary>
		private static object EventKey_BeforePhotoPostChange = new object();
		
		/// <summary>EventKey for AfterPhotoPostChange event.</summary>
		private static object EventKey_AfterPhotoPostChange = new object();
		
		/// <summary>EventKey for BeforePhotoSectionChange event.</summary>
		private static object EventKey_BeforePhotoSectionChange = new object();
		
		/// <summary>EventKey for AfterPhotoSectionChange event.</summary>
		private static object EventKey_AfterPhotoSectionChange = new object();
		
		/// <summary>
		/// Events property.
		/// </summary>
		/// <value>An EventHandlerList object</value>
		private EventHandlerList Events = new EventHandlerList();
		#endregion
		
		#region Modules
		
		/// <summary>
		/// Modules keyed by their configured name; a later add with the same name replaces the
		/// earlier module.
		/// </summary>
		private Dictionary<string, IPhotoModule> modules = new Dictionary<string, IPhotoModule>() ;
		
		#endregion
		
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		internal static PhotoEventManager Instance()
		{
			// Fast path without the lock: once the manager is cached, it is returned directly.
			PhotoEventManager instance = CacheManager.Get("CacheKey_PhotoEventManager") as PhotoEventManager;

			if (instance == null)
			{
				lock (sync)
				{
					// Check again under the lock, because another thread may have built and cached
					// the manager while this one waited.
					instance = CacheManager.Get("CacheKey_PhotoEventManager") as PhotoEventManager;

					if (instance == null)
					{
						PRIBENIXConfig config = PRIBENIXConfig.Instance();

						// If the section is absent, a manager with no modules is still created and
						// cached.
						XmlNode top = config.GetConfigSection("DalroNia/PhotoEventExtensionModules");

						instance = new PhotoEventManager();

						if (top != null)
						{
							foreach (XmlNode node in top.ChildNodes)
							{
								// Comment nodes are skipped; elements other than clear, remove and
								// add fall through the switch and are ignored.
								if (node.NodeType == XmlNodeType.Comment)
									continue;

								switch (node.Name)
								{
									// Entries apply in document order, so clear drops every module
									// added above it.
									case "clear":
										instance.modules.Clear();
										break;
									case "remove":
										{
											// Removing a name that was never added has no effect;
											// a missing name attribute throws.
											instance.modules.Remove(node.Attributes["name"].Value);
										}
										break;
									case "add":
										{
											string name = node.Attributes["name"].Value;
											string typeName = node.Attributes["type"].Value;

											// Type.GetType returns null for an unresolved name
											// rather than throwing, hence the explicit check.
											Type type = Type.GetType(typeName);
											if (type == null)
												throw new Exception(typeName + " does not exist");

											// The as cast yields null for a type that does not
											// implement IPhotoModule.
											IPhotoModule eventHandler = Activator.CreateInstance(type) as IPhotoModule;

											if (eventHandler == null)
												throw new Exception(typeName + " does not implement IPhotoModule or is not configured correctly");

											// Init runs before the module is stored, so it can
											// subscribe to events on the manager being built.
											eventHandler.Init(instance, node);
											instance.modules[name] = eventHandler;
										}
										break;
								}
							}
						}

						// Only a fully built manager is cached; an exception above leaves the
						// cache empty, and the next call starts the build again.
						CacheManager.Add("CacheKey_PhotoEventManager", instance, PRIBENIXConfig.Instance().ConfigFullFilePath);
					}
				}
			}

			return instance;
		}



		
		#region Public Events
		
		/// <summary>
		/// Raised before the PhotoThread Changed.
		/// </summary>
		public event PhotoThreadEventHandler BeforePhotoThreadChange
		{
			// Handlers are stored in the EventHandlerList under the static key object for each
			// event.
			add { Events.AddHandler(EventKey_BeforePhotoThreadChange, value); }
			remove { Events.RemoveHandler(EventKey_BeforePhotoThreadChange, value); }
		}
		
		/// <summary>
		/// Raised after the PhotoThread Changed.
		/// </summary>
		public event PhotoThreadEventHandler AfterPhotoThreadChange
		{
			add { Events.AddHandler(EventKey_AfterPhotoThreadChange, value); }
			remove { Events.RemoveHandler(EventKey_AfterPhotoThreadChange, value); }
		}
		
		/// <summary>
		/// Raised after the PhotoThread set essential.
		/// </summary>
		public event PhotoThreadEventHandler AfterPhotoThreadSetEssential
		{
			add { Events.AddHandler(EventKey_AfterPhotoThreadSetEssential, value); }
			remove { Events.RemoveHandler(EventKey_AfterPhotoThreadSetEssential, value); }
		}
		
		/// <summary>
		/// Raised after the PhotoThread set sticky.
		/// </summary>
		public event PhotoThreadEventHandler AfterPhotoThreadSetSticky
		{
			add { Events.AddHandler(EventKey_AfterPhotoThreadSetSticky, value); }
			remove { Events.RemoveHandler(EventKey_AfterPhotoThreadSetSticky, value); }
		}
		
		/// <summary>
		/// Raised before the PhotoComment Changed.
		/// </summary>
		public event PhotoPostEventHandler BeforePhotoCommentChange
		{
			// Comment events use the PostChange keys, so this event and
			// ExecuteBeforePhotoCommentChangeEvents share one handler list.
			add { Events.AddHandler(EventKey_BeforePhotoPostChange, value); }
			remove { Events.RemoveHandler(EventKey_BeforePhotoPostChange, value); }
		}
		
		/// <summary>
		/// Raised after the PhotoComment Changed.
		/// </summary>
		public event PhotoPostEventHandler AfterPhotoCommentChange
		{
			add { Events.AddHandler(EventKey_AfterPhotoPostChange, value); }
			remove { Events.RemoveHandler(EventKey_AfterPhotoPostChange, value); }
		}
		
		/// <summary>
		/// Raised before the PhotoSection Changed.
		/// </summary>
		public event PhotoSectionEventHandler BeforePhotoSeciontChange
		{
			add { Events.AddHandler(EventKey_BeforePhotoSectionChange, value); }
			remove { Events.RemoveHandler(EventKey_BeforePhotoSectionChange, value); }
		}
		
		/// <summary>
		/// Raised after the PhotoSection Changed.
		/// </summary>
		public event PhotoSectionEventHandler AfterPhotoSeciontChange
		{
			add { Events.AddHandler(EventKey_AfterPhotoSectionChange, value); }
			remove { Events.RemoveHandler(EventKey_AfterPhotoSectionChange, value); }
		}
		
		#endregion
		#region  Helper Methods 
		
		/// <summary>
		/// Executes the before PhotoThread change events.
		/// </summary>
		/// <param name="photo">The photo.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteBeforePhotoThreadChangeEvents(Photo photo, ObjectState state)
		{
			ExecutePhotoThreadEvent(EventKey_BeforePhotoThreadChange, photo, state);
		}
		
		/// <summary>
		/// Executes the after PhotoThread change events.
		/// </summary>
		/// <param name="photo">The photo.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteAfterPhotoThreadChangeEvents(Photo photo, ObjectState state)
		{
			ExecutePhotoThreadEvent(EventKey_AfterPhotoThreadChange, photo, state);
		}
		
		
		/// <summary>
		/// Executes the after PhotoThread set essential events.
		/// </summary>
		/// <param name="photo">The photo.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteAfterPhotoThreadSetEssentialEvents(Photo photo, ObjectState state)
		{
			ExecutePhotoThreadEvent(EventKey_AfterPhotoThreadSetEssential, photo, state);
		}
		
		
		/// <summary>
		/// Executes the after PhotoThread set sticky events.
		/// </summary>
		/// <param name="photo">The photo.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteAfterPhotoThreadSetStickyEvents(Photo photo, ObjectState state)
		{
			ExecutePhotoThreadEvent(EventKey_AfterPhotoThreadSetSticky, photo, state);
		}
		
		
		
		
		
		
		/// <summary>
		/// Executes the photo thread event.
		/// </summary>
		/// <param name="EventKey">EventKey.</param>
		/// <param name="photo">Photo.</param>
		/// <param name="state">ObjectState.</param>
		protected void ExecutePhotoThreadEvent(object EventKey, Photo photo, ObjectState state)
		{
			// The indexer returns the combined delegate for the key, or null when no handler was
			// added; invoking it calls each handler in order, and an exception from one stops the
			// rest.
			PhotoThreadEventHandler threadEvent = Events[EventKey] as PhotoThreadEventHandler;
			if (threadEvent != null)
			{
				// Each raise builds new args carrying the state and the gallery application id.
				threadEvent(photo, new GlobalEventArgs(state, ApplicationIDs.Instance().Gallery()));
			}
		}
		/// <summary>
		/// Executes the before PhotoComment change events.
		/// </summary>
		/// <param name="photoComment">The PhotoComment.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteBeforePhotoCommentChangeEvents(PhotoComment photoComment, ObjectState state)
		{
			ExecutePhotoCommentEvent(EventKey_BeforePhotoPostChange, photoComment, state);
		}
		
		/// <summary>
		/// Executes the after PhotoComment change events.
		/// </summary>
		/// <param name="photoComment">The PhotoComment.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteAfterPhotoCommentChangeEvents(PhotoComment photoComment, ObjectState state)
		{
			ExecutePhotoCommentEvent(EventKey_AfterPhotoPostChange, photoComment, state);
		}
		
		
		
		
		/// <summary>
		/// Executes the photo comment event.
		/// </summary>
		/// <param name="eventKey">EventKey.</param>
		/// <param name="photoComment">PhotoComment.</param>
		/// <param name="state">ObjectState.</param>
		protected void ExecutePhotoCommentEvent(Object eventKey, PhotoComment photoComment, ObjectState state)
		{
			// Same lookup and null check as ExecutePhotoThreadEvent, for comment handlers.
			PhotoPostEventHandler postEvent = Events[eventKey] as PhotoPostEventHandler;
			if (postEvent != null)
			{
				postEvent(photoComment, new GlobalEventArgs(state, ApplicationIDs.Instance().Gallery()));
			}
		}
		/// <summary>
		/// Executes the before PhotoSection change events.
		/// </summary>
		/// <param name="photoSection">The PhotoSection.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteBeforePhotoSectionChangeEvents(PhotoSection photoSection, ObjectState state)
		{
			ExecutePhotoSectionEvent(EventKey_BeforePhotoSectionChange, photoSection, state);
		}
		
		/// <summary>
		/// Executes the after PhotoSection change events.
		/// </summary>
		/// <param name="photoSection">The PhotoSection.</param>
		/// <param name="state">The state.</param>
		internal void ExecuteAfterPhotoSectionChangeEvents(PhotoSection photoSection, ObjectState state)
		{
			ExecutePhotoSectionEvent(EventKey_AfterPhotoSectionChange, photoSection, state);
		}
		
		
		
		
		/// <summary>
		/// Executes the photo section event.
		/// </summary>
		/// <param name="eventKey">EventKey.</param>
		/// <param name="photoSection">PhotoSection.</param>
		/// <param name="state">ObjectState.</param>
		protected void ExecutePhotoSectionEvent(Object eventKey, PhotoSection photoSection, ObjectState state)
		{
			// Same lookup and null check as ExecutePhotoThreadEvent, for section handlers.
			PhotoSectionEventHandler sectionEvent = Events[eventKey] as PhotoSectionEventHandler;
			if (sectionEvent != null)
			{
				sectionEvent(photoSection, new GlobalEventArgs(state, ApplicationIDs.Instance().Gallery()));
			}
		}
		#endregion
		
		
	}
}
