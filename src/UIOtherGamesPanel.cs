/*
 * Drag scrolling for the horizontal icon strip. UIOtherGameIcon passes drag start, move and end
 * from enabled icons to the enclosing panel. During a drag the strip follows the finger within
 * limits while VelocityCalculator samples its x. On release it flings by the estimated speed and
 * snaps to the nearest icon slot with a tween. Page scrolling moves four icons at a time, and a
 * scrollbar fades in while moving and follows the position in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOtherGameIcon : MonoBehaviour
{
    public bool IsEnabled ;
    
    UIOtherGamesPanel m_panel ;
    /// <summary>
    /// Finds the enclosing panel on first use and caches it.
    /// </summary>
    UIOtherGamesPanel GetPanel()
    {
        if ( m_panel == null )
            m_panel = NGUITools.FindInParents<UIOtherGamesPanel>(gameObject) ;
        
        return m_panel ;
    }
    
    void OnDragStart()
    {
        if ( IsEnabled )
            GetPanel().DragStart() ;
    }
    
    void OnDrag(Vector2 delta)
    {
        if ( IsEnabled )
            GetPanel().UpdateDrag(delta) ;
    }
    
    void OnDragEnd()
    {
        if ( IsEnabled )
            GetPanel().DragEnd() ;
    }
}

public class UIOtherGamesPanel : iTweenHelper
{
    /// <summary>
    /// Estimates drag speed from recent samples. Update records a velocity about every m_dt
    /// seconds, and GetVelocity averages the samples from the last half second. The average
    /// restarts whenever the sign flips, so only the latest run in one direction counts.
    /// </summary>
    class VelocityCalculator
    {
        class DistanceEntry
        {
            public float Timer ;
            public float Velocity ;
        }
        
        float m_dt ;
        float m_previous ;
        List<DistanceEntry> m_distances = new List<DistanceEntry>() ;
        float m_calculationPeriod ;
        float m_timer ;
        
        public VelocityCalculator(float dt, float current)
        {
            m_dt       = dt ;
            m_previous = current ;
            m_calculationPeriod = 0.5f ;
        }
        
        public void Update(float value)
        {
            
            // time
            m_timer += Time.deltaTime ;
            if ( m_timer >= m_dt ) {
                
                m_distances.RemoveAll(d => {
                    return Time.realtimeSinceStartup - d.Timer >= m_calculationPeriod ;
                }) ;

                // Velocity is the distance since the last sample divided by the time elapsed, so
                // moving 30 units in 0.06 s gives 500 per second.
                var e = new DistanceEntry() {
                    Timer = Time.realtimeSinceStartup,
                    Velocity = (value - m_previous) / m_timer,
                } ;
                
                
                
                m_distances.Add(e) ;
                
                m_previous = value ;
                m_timer = 0f ;
            }
        }
        
        public float GetVelocity()
        {
            m_distances.RemoveAll(d => {
                return Time.realtimeSinceStartup - d.Timer >= m_calculationPeriod ;
            }) ;
            
            float accum = 0f ;
            float prev = 0 ;
            int counter = 0 ;
            m_distances.ForEach( d => {
                
                // Samples of 200, 300, -100 and -300 give -200: the sign change at -100 throws
                // away the first two, and zero samples are skipped.
                if ( prev != 0 && Mathf.Sign(d.Velocity) != Mathf.Sign(prev) ) {
                    counter = 0 ;
                    accum = 0 ;
                }
                
                if ( d.Velocity != 0f ){
                    accum += d.Velocity ;
                    counter ++ ;
                    prev = d.Velocity ;
                }
            }) ;
            
            return ( counter != 0 ) ? accum / counter : 0f ;
        }
    }
    
    public UIScrollBar Scrollbar ;
    
    float m_initialPosition ;
    
    OtherGamesPanel2 m_hostPanel ;
    bool m_dragInProgress ;
    VelocityCalculator m_velocity ;
    float m_lastOffset ;
    
    bool tweenIsProcessed ;
    
    /// <summary>
    /// Each ShowScrollbar call takes a new number, and only the newest fade may write the alpha, so
    /// an older fade cannot overwrite a newer one.
    /// </summary>
    int m_fade ;
    
    void Start()
    {
        m_initialPosition = transform.localPosition.x ;
        m_hostPanel = NGUITools.FindInParents<OtherGamesPanel2>(gameObject) ;
        
        Scrollbar.alpha = 0f ;
        Scrollbar.value = 0f ;
    }
    
    /// <summary>
    /// OtherGamesPanel2 calls this when the panel opens, to put the strip back at the x it had in
    /// Start.
    /// </summary>
    public void ResetPosition()
    {
        var cp = transform.localPosition ;
        cp.x = m_initialPosition ;
        transform.localPosition = cp ;
    }
    
    void ShowScrollbar(bool show)
    {
        float from = Scrollbar.alpha ;
        float to = show ? 1f : 0f ;
        int fade = ++ m_fade ;
        
        Singleton<CoroutineHost>.Instance.StartCoroutine( MotionHelper.ChangeLinear(from, to, show ? 0.2f : 0.2f, MotionHelper.GetRealtimeDelta(), a => {
            if ( fade == m_fade )
                Scrollbar.alpha = a ;
        })) ;
    }
    
    public void DragStart()
    {
        // Stops coroutines started on this component. The scrollbar fades run on CoroutineHost and
        // are settled by the fade counter instead.
        StopAllCoroutines() ;
        
        m_dragInProgress = true ;
        ShowScrollbar(true) ;

        // Bar size is the visible share of icon pages. For example, 10 icons per line and 4 per
        // page give 3 pages and a bar size of one third.
        int totalPages = Mathf.CeilToInt((float) m_hostPanel.IconsPerLine / IconsPerPage) ;
        Scrollbar.barSize = 1 / (float) totalPages ;
        
        // Samples the strip's x every 0.05 s, starting from where it is now.
        m_velocity = new VelocityCalculator(0.05f, transform.localPosition.x) ;
        m_lastOffset = 0f ;
    }
    
    public void UpdateDrag(Vector2 delta)
    {
        StopMotionIfExists() ;
        
        float min = m_initialPosition ;
        // The strip moves left as the index grows, so max is the lower x bound. With start 0,
        // offset 170 and MaxIconIndex 6, it is -1020.
        float max = m_initialPosition - MaxIconIndex * m_hostPanel.IconOffset ;
        
        float x = Mathf.Clamp(transform.localPosition.x + delta.x, max, min) ;
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z) ;
        
        // Keeps the last nonzero drag direction for the fallback in DragEnd.
        if ( delta.x != 0 )
            m_lastOffset = delta.x ;
    }
    
    public void DragEnd()
    {
        m_dragInProgress = false ;
        ShowScrollbar(false) ;
        
        float velocity = m_velocity.GetVelocity() ;
        
        // if released after dom delta update
        if ( velocity == 0 ) {
            // If there are no recent samples, for example because the finger stopped before
            // release, the speed is half an icon offset in the last drag direction: -85 for offset
            // 170 and a leftward drag. The speed is then capped at ±1000.
            velocity = Mathf.Sign(m_lastOffset) * (m_hostPanel.IconOffset / 2f) ;
        }
        
        if ( Mathf.Abs(velocity) > 1000 )
            velocity = 1000f * Mathf.Sign(velocity) ;
        
        // dispose
        m_velocity = null ;
        
        // calculate velocity end
        float offsetForEnd = velocity * 0.3f ;
        // The projected stop point is 0.3 s of travel, so a velocity of -1000 adds 300 units to
        // the left. It is clamped to the strip, snapped to a slot, and tweened there over half a
        // second.
        float min = m_initialPosition ;
        float max = m_initialPosition - MaxIconIndex * m_hostPanel.IconOffset ;
        float xEnd = Mathf.Clamp(transform.localPosition.x + offsetForEnd, max, min) ;
        
        // magnetize
        int iconIndex = GetNearestIconIndex(xEnd, velocity) ;
        
        var cp = transform.localPosition ;
        cp.x = GetIconPosition(iconIndex) ;
        
        iTween.MoveTo(gameObject, Utils.Hash(
            "position",  cp,
            "time",      0.5f,
            "isLocal",   true,
            "easetype",  iTween.EaseType.easeOutCubic,
            "movetopath", false
        )) ;
    }
    
    void ScrollToIconIndex(int iconIndex, iTween.EaseType easyType = iTween.EaseType.easeInOutCubic)
    {
        StopMotionIfExists() ;
        
        var cp = transform.localPosition ;
        cp.x = GetIconPosition(iconIndex) ;
        
        
        // Speed grows with distance up to 600 units: 300 units gives a speed of 260, and 600 or
        // more gives 500.
        float maxTime = 600/500f ; 
        
        float minSpeed = 20f ;
        float maxSpeed = 500f ;
        
        float dist  = (transform.localPosition - cp).magnitude ;
        
        // distance limit
        float maxDist = maxSpeed * maxTime ;
        if ( dist > maxDist )
            dist = maxDist ;
        
        // calclulate time for speed
        float speed = Mathf.Lerp(minSpeed, maxSpeed, dist / maxDist) ;
        
        iTween.MoveTo(gameObject, Utils.Hash(
            "position",  cp,
            "speed",      speed,
            "isLocal",   true,
            "easetype",  easyType,
            "movetopath", false,
            "oncomplete", "OnTweenComplete",
            "oncompletetarget", gameObject
        )) ;
    }
    
    /// <summary>
    /// Fades the scrollbar out after a page scroll unless a drag has started in the meantime.
    /// </summary>
    void OnTweenComplete()
    {
        if ( ! m_dragInProgress ) {
            ShowScrollbar(false) ;
        }
    }
    
    void StopMotionIfExists()
    {
        iTween.Stop(gameObject) ;
    }
    
    
    int IconsPerPage
    {
        get {
            return 4 ;
        }
    }
    
    int MaxIconIndex
    {
        get {
            // The strip can scroll until the last four icons of a line are shown. Four or fewer
            // icons give 0.
            return Mathf.Max(0, m_hostPanel.IconsPerLine - IconsPerPage) ;
        }
    }
    
    public void ScrollToNextIconsPage()
    {
        int nearest = GetNearestIconIndex(transform.localPosition.x, 0f) ;
        int next = Mathf.Min(nearest + IconsPerPage, MaxIconIndex) ;
        
        ScrollToIconIndex(next, iTween.EaseType.easeOutCubic) ;
        ShowScrollbar(true) ;
    }
    
    public void ScrollToPrevIconsPage()
    {
        int nearest = GetNearestIconIndex(transform.localPosition.x, 0f) ;
        int prev = Mathf.Max(nearest - IconsPerPage, 0) ;
        
        ScrollToIconIndex(prev, iTween.EaseType.easeOutCubic) ;
        ShowScrollbar(true) ;
    }
    
    /// <summary>
    /// Turns an x position into a slot index. Positions right of the start give 0. Otherwise it
    /// takes the whole number of offsets moved, and when moving left a remainder over 20 units
    /// rounds up. With start 0 and offset 170, x -200 gives 1, or 2 with negative velocity because
    /// the remainder is 30. The result is clamped to MaxIconIndex.
    /// </summary>
    int GetNearestIconIndex(float position, float velocity = 0f)
    {
        if ( position > m_initialPosition )
            return 0 ;
        
        float dist = position - m_initialPosition ;
        int i = (int)(dist / m_hostPanel.IconOffset) ;
        float o = Mathf.Abs(dist - i * m_hostPanel.IconOffset) ;
        i = Mathf.Abs(i) ;
        
        if ( velocity < 0f && o > 20f )
            ++ i ;
        
        i = Mathf.Clamp(i, 0, MaxIconIndex) ;
        
        return i ;
    }
    
    float GetIconPosition(int iconIndex)
    {
        return m_initialPosition - iconIndex * m_hostPanel.IconOffset ;
    }
    
    void Update()
    {
        // m_velocity exists only between DragStart and DragEnd, so sampling happens only during a
        // drag.
        if ( m_dragInProgress )
            m_velocity.Update(transform.localPosition.x) ;
        
        // Recomputed only while the scrollbar is visible. With start 0, offset 170 and
        // MaxIconIndex 6, x -510 gives 1 - 510/1020 = 0.5.
        if ( Scrollbar.alpha > 0f ) {
            float alignedMin = - m_initialPosition ;
            float alignedMax = MaxIconIndex * m_hostPanel.IconOffset - m_initialPosition ;
            float cur = Mathf.Clamp(Mathf.Abs(transform.localPosition.x), alignedMin, alignedMax) ;
            
            Scrollbar.value = 1 - (Mathf.Abs(alignedMax - cur) / Mathf.Abs(alignedMax - alignedMin)) ;
        }
    }
}
