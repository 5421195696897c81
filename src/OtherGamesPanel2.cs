/*
 * Shows and hides a fading panel of icons for other games. Icons are created or updated from game
 * entries carried by data events, laid out in rows or columns, and given textures as icon events
 * arrive. Opening goes through OpenedWindowManager and starts data processing. A server
 * showOtherGames response opens the panel automatically, and a touch outside Background closes it.
 * Icon colliders follow the open state, so closed icons ignore touches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[RequireComponent(typeof(AutoSubscriber))]
[RequireComponent(typeof(ND.ClientServer.AutoResponseSubscriber))]
public class OtherGamesPanel2 : Singleton<OtherGamesPanel2>
{
    public enum IconPositionOrderType
    {
        Rows,
        Columns
    }
    
    public Transform GameIconsRoot ;
    public GameObject OtherGameIconPrefab ;
    public Texture DefaultIconTexture ;
    
    public UIPanel         Panel;
    public GameObject Background;
    public FadeUiHelper    FadeHelper ;
    public Camera          WorkCamera ;
    public float ShowPanelTime = 0.5f ;
    public float IconOffset    = 170f ;
    public float IconYOffset   = 160f ;
    
    /// <summary>
    /// Set the first time the panel opens. After that, later showOtherGames responses still report
    /// an advert as shown without reopening the panel.
    /// </summary>
    bool m_alreadyAutoOpened ;
    
    public IconPositionOrderType IconPositionOrder ;
    
    public bool IsOpened { get ; private set ; }
    
    void Start() 
    {
        IsOpened = false ;
        
        // The prefab stays inactive as a template. PrepareOtherGameIcons activates each copy, and
        // RepositionIcons reads its local y as the first line's height.
        OtherGameIconPrefab.SetActive(false) ;
        
        // The fade helper's value drives the panel alpha, so the FadeIn and FadeOut calls in
        // SetVisible are what make the panel appear or vanish.
        FadeHelper.OnFade += (a) => {
            Panel.alpha = a ;
        } ;
        Panel.alpha = 0 ;
        
        ActivateIcons(false) ;
    }
    
    [ND.ClientServer.ResponseHandler("Advert", "showOtherGames")]
    void HandleShowOtherGames()
    {
        // After 1.5 seconds, and only if the data provider is ready, the advert counts as shown in
        // two cases: the panel has opened before, or it opens now. If the window manager refuses
        // to open it, nothing is reported.
        Utils.DoWithDelay(this, 1.5f, () => {
            if ( Singleton<OtherGamesDataProvider2>.Instance.IsReady )
            if ( m_alreadyAutoOpened || SetVisible(true) ){
                AdDisplayController.NotifyAdvertShowed() ;
            }
        }) ;
    }

    [GEvents.EventHandler]
    void HandleOtherGamesReady(OtherGamesEvents2.GamesCanBeProcessed ev)
    {
    }
    
    /// <summary>
    /// Returns false and does nothing when the panel is already in the requested state or the
    /// window manager refuses to open it. Otherwise it switches state and returns true. Opening
    /// enables icon colliders, resets the scroll strip, records a stat and fades in over 80% of
    /// ShowPanelTime, which is 0.4 s for the default 0.5. Closing disables the colliders and fades
    /// out.
    /// </summary>
    bool SetVisible(bool visible)
    {
        if ( IsOpened == visible )
            return false ;
        
        if ( visible ) {
            if ( ! Singleton<OpenedWindowManager>.Instance.OpenWindow(this) )
                return false ;
        } else {
            Singleton<OpenedWindowManager>.Instance.CloseWindow(this) ;
        }
        
        if ( visible ) {
            
            m_alreadyAutoOpened = true ;
            Singleton<OtherGamesDataProvider2>.Instance.Process() ;
        }
        
        
        IsOpened = visible ;
        if ( visible ) {
            // start to show
            
            ActivateIcons(true) ;
            
            var panel = gameObject.GetComponentInChildren<UIOtherGamesPanel>() ;
            if ( panel != null ) {
                panel.ResetPosition() ;
            }
            
            Singleton<StatManager>.Instance.OtherGamesPanelOpenedEvent() ;
            
            Panel.gameObject.SetActive(true) ;
            FadeHelper.FadeIn(ShowPanelTime  * 0.8f) ;
                
        } else {
            
            ActivateIcons(false) ;
            
            FadeHelper.FadeOut(ShowPanelTime * 0.8f) ;
        }
        
        return true ;
    }
    
    void ActivateIcons(bool activate)
    {
        // Every child of GameIconsRoot is expected to have a collider.
        for ( int i = 0 ; i < GameIconsRoot.childCount ; ++i ) {
            Transform t = GameIconsRoot.GetChild(i) ;
            t.collider.enabled = activate ;
        }
    }
    
    public void Show()
    {
        SetVisible(true) ;
    }
    
    public void Close()
    {
        SetVisible(false) ;
    }
    
    public void ScrollNext()
    {
        
        var panel = gameObject.GetComponentInChildren<UIOtherGamesPanel>() ;
        panel.ScrollToNextIconsPage() ;
        
    }
    
    public void ScrollPrev()
    {
        var panel = gameObject.GetComponentInChildren<UIOtherGamesPanel>() ;
        panel.ScrollToPrevIconsPage() ;
    }
    
    /// <summary>
    /// Matches entries to existing icons by Title. Each unmatched entry gets a new icon named from
    /// a counter that restarts at each call plus the entry's Uid, for example "Icon 01 (uid)".
    /// Icons with no matching entry are kept, and the layout is redone after every call.
    /// </summary>
    void PrepareOtherGameIcons(List<OtherGamesDataProvider2.GameEntry> games)
    {
        var icons = new List<OtherGameIcon2>(GameIconsRoot.gameObject.GetComponentsInChildren<OtherGameIcon2>()) ;
        int lastDigit = 0 ;
        
        games.ForEach((gameData) => {
            
            // find current one
            var icon = icons.Find(ee => ee.Title == gameData.Title) ;
            
            // not exists, create
            if ( icon == null ) {
                
                var iconGo = (GameObject) GameObject.Instantiate(OtherGameIconPrefab) ;
                iconGo.name = Logs.Fmt("Icon {0:00} ({1})", ++lastDigit, gameData.Uid) ;
                
                iconGo.transform.parent = GameIconsRoot ;
                iconGo.transform.localScale = Vector3.one ;
                iconGo.transform.localPosition = Vector3.zero ;
                iconGo.SetActive(true) ;
                
                icon = iconGo.GetComponent<OtherGameIcon2>() ;
            }
            
            icon.SetGameData(gameData, DefaultIconTexture) ;
        }) ;
        
        RepositionIcons() ;
    }
    
    /// <summary>
    /// Fixed at two lines. IconsPerLine rounds up, so 7 icons give 4 per line.
    /// </summary>
    public int TotalIconLines
    {
        get { 
            return 2 ;
        }
    }
    
    public int TotalIcons
    {
        get { return GameIconsRoot.childCount ;}
    }
    
    public int IconsPerLine
    {
        get { 
            return Mathf.CeilToInt((float) TotalIcons / TotalIconLines) ;
        }
    }
    
    /// <summary>
    /// Rows trace with 7 icons and 4 per line: the first four go at x offsets 0 to 3, then the rest
    /// start again at x 0 one IconYOffset lower. Once the last line is reached there is no further
    /// wrap, so any extra icons continue on that line. Columns places two icons per column top to
    /// bottom and then moves one IconOffset right.
    /// </summary>
    void RepositionIcons()
    {

        float x = 0 ;
        int iconsInLine = IconsPerLine ;
        float fistY = OtherGameIconPrefab.transform.localPosition.y ;
        float y     = fistY ;
        
        int icon = 1 ;
        int line = 1 ;
        
        
        for ( int i = 0 ; i != TotalIcons ; ++i )
        {
            var t = GameIconsRoot.GetChild(i) ;
            t.localPosition = new Vector3(x, y, 0) ;
            
            switch ( IconPositionOrder ) {
            
            case IconPositionOrderType.Rows :
                
                x += IconOffset ;
                
                if ( (++icon) > iconsInLine && line < TotalIconLines) {
                    ++line ;
                    icon = 0 ;
                    x = 0 ;
                    y -= IconYOffset ;
                }
            break ;
            
            case IconPositionOrderType.Columns :
                
                y -= IconYOffset ;
                
                if ( (++line) > TotalIconLines ) {
                    y = fistY ;
                    x += IconOffset ;
                    line = 1 ;
                }
            break ;
            }
        }
    }
    
    [GEvents.EventHandler]
    void HandleGamesDataLoaded(OtherGamesEvents2.GamesDataLoaded ev)
    {
        PrepareOtherGameIcons(ev.GameEntries) ;
    }
    
    [GEvents.EventHandler]
    void HandleGamesIconLoaded(OtherGamesEvents2.GameIconLoaded ev)
    {
        // Icons are looked up by Uid here but by Title in PrepareOtherGameIcons.
        var icons = new List<OtherGameIcon2>(GameIconsRoot.gameObject.GetComponentsInChildren<OtherGameIcon2>()) ;
        var icon = icons.Find(ee => ee.Uid == ev.Uid) ;
        
        if ( icon != null ) {
            icon.SetIconTexture(ev.TextureIcon) ;
        } else {
            Debug.LogWarning(Logs.Fmt("Notified that game icon loaded, but game entry isn't exist: '{0}'", ev.Uid)) ;
        }
    }
    
    [GEvents.EventHandler]
    void HandleFinishInitializeData(OtherGamesEvents2.FinishInitializeData ev)
    {
        PrepareOtherGameIcons(ev.GameEntries) ;
    }
    
    [GEvents.EventHandler]
    void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        if ( ! IsOpened )
            return ;
        // Touches are ignored while the panel is closed or while the parental control window is
        // open.
        if ( Singleton<ParentalControl2>.Exists && Singleton<ParentalControl2>.Instance.IsOpened )
            return ;
        
        UICamera uiCamera = UICamera.FindCameraForLayer(LayerMask.NameToLayer("Gui 2D")) ;
        if ( uiCamera == null ) {
            Debug.LogWarning("Can't find camera for Gui 2D layer") ;
            return ;
        }
        
        Camera cam = uiCamera.camera ;
        
        var ray = cam.ScreenPointToRay(ev.Position) ;
        
        // A ray from the Gui 2D camera through the touch point collects every hit. If none of them
        // is the Background object, the touch is outside the panel and the panel closes.
        var hits = Physics.RaycastAll(ray) ;
        bool touchToIcon = false ;
        foreach ( var hit in hits ) {
            if ( hit.collider.gameObject == Background ) // panel clicked
            {
                touchToIcon = true ;
                break ;
            }
        }
        
        // end another games mode
        if ( touchToIcon == false )
            Close() ;
    }
    
}
