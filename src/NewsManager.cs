/*
 * Keeps one instance reachable through Instance, and on its first Awake makes sure the news cache
 * folder exists and calls UpdateNews. The same update runs again when EventManager reports a user
 * change or GSEventManager reports changed news items. Subscriptions are added in OnEnable and
 * removed in both OnDisable and OnDestroy; removing a handler that is not attached does nothing,
 * so the double removal is harmless.
 */
using System.IO;
using Ixtefen;
using UnityEngine;

public class NewsManager : MonoBehaviour
{
    private static NewsManager _instance;

    private DataManager dataManager;


    // Cache folder name
    private const string newsCachePath = "Cache/News/";

	// Constructors
	public NewsManager()
	{
		
	}

	// Properties
	public static NewsManager Instance
	{
		get
		{
			return _instance;
		}
	}

	// Lifecycle hooks
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			// Awake runs before OnEnable, so this first UpdateNews happens before the event
			// handlers are attached.
			Init();
		}
	}

	// Private Methods
	private void Init()
	{
		dataManager = DataManager.Instance;

        // Create Cache folders if they don't exist
        string fullNewsCachePath =  FileUtils.GetFullPath(newsCachePath);
        if(!Directory.Exists(fullNewsCachePath))
        {
            Directory.CreateDirectory(fullNewsCachePath); // News
        }

        UpdateNews();


	}

    public bool ShouldShowNews()
    {
        return false;
    }

    public bool ShowCurrentNews()
    {
        return false;
    }


    private void DidShowNews(int newsId)
    {
    }

    private void UpdateNews()
    {
      

    }

    private void OnDownloadSuccess(string filename)
    {
    }

    // Public Methods
    public bool IsCacheExists(string cachePath)
    {
        // Takes the path as given, not through FileUtils.GetFullPath; a null path counts as no
        // cache instead of reaching File.Exists.
        return ( cachePath != null && File.Exists(cachePath) );
    }

    private void DeleteChache(string cachePath)
    {
        if(IsCacheExists(cachePath))
        {
            File.Delete(cachePath);
        }
    }

    // Event Listeners
    private void OnUserChanged(string playerId, UserData userData)
    {
        UpdateNews();
    }

    private void OnNewsItemsChanged()
    {
        UpdateNews();
    }

    // Lifecycle hooks
    private void OnEnable()
    {
        SubscribeEvents();
    }

    private void OnDisable()
    {
        UnsubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    
	// Event Handlers
	private void SubscribeEvents()
	{
        EventManager.OnUserChanged += new EventManager.UserChangeAction(OnUserChanged);
        GSEventManager.OnNewsItemsChanged += new GSEventManager.SessionDataUpdatedDelegate(OnNewsItemsChanged);
	}

	private void UnsubscribeEvents()
	{
        EventManager.OnUserChanged -= new EventManager.UserChangeAction(OnUserChanged);
        GSEventManager.OnNewsItemsChanged -= new GSEventManager.SessionDataUpdatedDelegate(OnNewsItemsChanged);
	}
}
