/*
 * Loads and unloads one piece of the map background on demand. Init stores the prefab and a
 * comma-separated list of sprite names. Load either fetches those sprites from Resources one after
 * another through chained coroutines or, when run synchronously or with no names, builds the piece
 * at once. Building instantiates the prefab under this object, collects the daylight and darkness
 * effects from named children and applies the current darkness mode. An Unload asked for during
 * loading is deferred through willUnload and carried out once the current sprite request
 * completes.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public struct MapPieceItem
{
    public GameObject prefab;
    /// <summary>
    /// Comma-separated sprite names, which are looked up under the Map folder of Resources.
    /// </summary>
    public string spriteNames;

    public MapPieceItem(GameObject prefab, string spriteNames)
    {
        this.prefab = prefab;
        this.spriteNames = spriteNames;
    }
}

public class MapPiece : MonoBehaviour
{
    private GameObject container;
    private string[] spritesToLoad;
    private GameObject prefab;
    /// <summary>
    /// Index in spritesToLoad of the sprite currently being requested.
    /// </summary>
    private int loadIndex;
    private Sprite[] loadedSprites;
    
    private MapLight[] darknessLights;
    private ParticleSystem[] darknessParticles;
    private ParticleSystem[] daylightParticles;
    
    private bool _init;
    private bool _isReady;
    private bool _isLoading;
    
    /// <summary>
    /// Set when an unforced Unload arrives mid-load; LoadSprite checks it after each request
    /// finishes.
    /// </summary>
    private bool willUnload;

    public bool isReady
    {
        get { return _isReady; }
    }
    
    public bool isLoading
    {
        get { return _isLoading; }
    }

    public void Init(string bgSpritesToLoad, GameObject bgPrefab)
    {
        prefab = bgPrefab;

        if (!string.IsNullOrEmpty(bgSpritesToLoad))
        {
            // Names are split on commas only, so any surrounding spaces stay part of each name.
            spritesToLoad = bgSpritesToLoad.Split(',');
            loadedSprites = new Sprite[bgSpritesToLoad.Length];
        }

      _init = true;
    }

    public void Load(bool asyncLoad = true)
    {
        // A Load that arrives while loading cancels a pending deferred unload, even though the
        // check below then returns without starting anything new.
        if (_isLoading)
            willUnload = false;

        // Nothing happens before Init, and a piece that is already ready or still loading is left
        // as it is.
        if(!_init || _isReady || _isLoading)
            return;

        _isLoading = true;
        
        willUnload = false;

        // The synchronous path and an empty name list skip Resources and build straight from the
        // prefab.
        if (asyncLoad && spritesToLoad != null)
        {
            loadIndex = 0;
            StartCoroutine(LoadSprite(0));
        }
        else
        {
            SetPiece();
        }
    }

    public void Unload(bool force = false)
    {
        // Without force, a piece that is neither ready nor loading has nothing to release.
        if (!force && !_isReady && !_isLoading)
            return;

        // An unforced unload cannot cancel the request in flight, so during loading it only sets
        // willUnload.
        if (force || !_isLoading)
        {
            Destroy(container);
            container = null;

            _isReady = false;
            _isLoading = false;
            
            OnUnload();
            
            if (loadedSprites != null)
            {
                for (int i = 0, count = loadedSprites.Length; i < count; i++)
                {
                    Sprite loadedSprite = loadedSprites[i];
                    if (loadedSprite != null)
                    {
                        // Each loaded sprite is released with Resources.UnloadAsset and its slot
                        // cleared.
                        Resources.UnloadAsset(loadedSprite);

                        loadedSprites[i] = null;
                    }
                }
            }

            willUnload = false;
        }
        else
        {
            willUnload = true;
        }
    }

    /// <summary>
    /// Awaits one async request and stores the result, which is null if the asset is missing or is
    /// not a Sprite. It then either continues the chain or performs the deferred unload with force.
    /// </summary>
    private IEnumerator LoadSprite(int index)
    {
        string spriteName = spritesToLoad[index];

        var request = Resources.LoadAsync("Map/" + spriteName, typeof(Sprite));
        yield return request;
      
        loadedSprites[index] = request.asset as Sprite;

        if (!willUnload)
        {
            LoadNextSprite();
        }
        else
        {
            Unload(true);
        }
    }

    private void LoadNextSprite()
    {
        // With three names, loadIndex runs 0, 1, 2; at 2 the test 2 < 2 fails, and the piece is
        // built.
        if (loadIndex < (spritesToLoad.Length - 1))
        {
            StartCoroutine(LoadSprite(++loadIndex));    
        }
        else
        {
            SetPiece(); 
        }
    }
    
    private void SetPiece()
    {
        SetBg();
        SetFx();
    }

    private void SetBg()
    {
        container = Instantiate(prefab);
        
        container.transform.parent = transform;
        container.transform.localPosition = Vector3.zero;
        container.transform.localScale = Vector3.one;
     
        // _isReady is set here, before SetFx runs, because SetDarknessMode returns early until the
        // piece is ready.
        _isReady = true;
        _isLoading = false;
    }
    
    private void SetFx()
    {
        // Daylight
        Transform daylightContainer = container.transform.Find("Daylight");
        if (daylightContainer != null)
        {
            Transform particleContainer = daylightContainer.Find("Particles");
            if (particleContainer != null)
            {
                daylightParticles = new ParticleSystem[particleContainer.childCount];
                for (int i = 0, count = particleContainer.childCount; i < count; i++)
                {
                    daylightParticles[i] = particleContainer.GetChild(i).GetComponent<ParticleSystem>();
                }
            }
        }
        
        // Darkness
        Transform darknessContainer = container.transform.Find("Darkness");
        if (darknessContainer != null)
        {
            Transform lightContainer = darknessContainer.Find("Lights");
            if (lightContainer != null)
            {
                darknessLights = new MapLight[lightContainer.childCount];
                for (int i = 0, count = lightContainer.childCount; i < count; i++)
                {
                    darknessLights[i] = lightContainer.GetChild(i).GetComponent<MapLight>();
                }
            }
            
            Transform particleContainer = darknessContainer.Find("Particles");
            if (particleContainer != null)
            {
                darknessParticles = new ParticleSystem[particleContainer.childCount];
                for (int i = 0, count = particleContainer.childCount; i < count; i++)
                {
                    darknessParticles[i] = particleContainer.GetChild(i).GetComponent<ParticleSystem>();
                }
            }
        }
            
        // Darkness is on only in the Ninja level mode, and this first state is applied without
        // animation.
        bool isDarknessModeEnabled = DataManager.Instance.currentLevelMode == LevelMode.Ninja;
        SetDarknessMode(isDarknessModeEnabled, false);
    }

    public void SetDarknessMode(bool enabled, bool withAnimation = true, float time = 1f, float delay = 0f)
    {
        if (!_isReady)
            return;
        
        if (darknessLights != null)
        {
            if (enabled)
            {
                foreach (var darknessLight in darknessLights)
                {
                    darknessLight.Show(withAnimation, delay);
                }
            }
            else
            {
                foreach (var darknessLight in darknessLights)
                {
                    darknessLight.Hide(withAnimation, delay);
                }
            }
        }

        if (darknessParticles != null)
        {
            foreach (var darknessParticle in darknessParticles)
            {
                // When darkness is switched off with animation, the particle objects stay active,
                // so Stop lets particles already emitted play out instead of vanishing. Switching
                // on, or any change without animation, sets the active state directly.
                if (enabled || !withAnimation)
                {
                    darknessParticle.gameObject.SetActive(enabled);
                }
                
                if (enabled)
                {
                    darknessParticle.Play();
                }
                else
                {
                    darknessParticle.Stop();
                }
            }
        }
        
        if (daylightParticles != null)
        {
            foreach (var daylightParticle in daylightParticles)
            {
                if (!enabled || !withAnimation)
                {
                    daylightParticle.gameObject.SetActive(!enabled);    
                }

                if (!enabled)
                {
                    daylightParticle.Play();
                }
                else
                {
                    daylightParticle.Stop();
                }
            }
        }
    }
    
    private void OnUnload()
    {
        darknessLights = null;
        darknessParticles = null;
    }

    private void OnDestroy()
    {
        // The unload is forced so that destruction still releases the container and the sprites,
        // even mid-load.
        Unload(true);
    }
}
