/*
 * Holds one touchable bird and the bubble it carries. Game01 gives it a bubble through SetBubble.
 * A touch passes the bird to Game01.TouchBird, and Game01 then calls ShowBubble, HideBubble and
 * FlyAway to reveal, hide and remove it. The shown flag blocks repeated touches and repeated fades
 * while the bubble is visible.
 */
using UnityEngine;

public class Bird01 : MonoBehaviour
{
    public Transform BubblePoint ;
    
    Bubble01 m_bubble ;
    bool m_bubbleIsShowed ;
    
    public string BubbleName
    {
        get { return m_bubble.Name;}
    }
    
    void Start()
    {
        Utils.SetupDefaultCollider(gameObject) ;
    }
    
    /// <summary>
    /// Parents the bubble under the bird at BubblePoint's local position and makes it fully
    /// transparent, so ShowBubble has to fade it in before anyone can see it.
    /// </summary>
    public void SetBubble(Bubble01 bubble)
    {
        m_bubble = bubble ;
        m_bubble.transform.parent = transform ;
        m_bubble.transform.localPosition = BubblePoint.transform.localPosition ;
        Utils.SetColor(m_bubble.gameObject, Utils.Transparent) ;
    }
    
    public void ShowBubble()
    {
        if ( m_bubbleIsShowed )
            return ;
        
        StartCoroutine( MotionHelper.ChangeColor(Utils.Transparent, Color.white, 0.3f, Utils.SetColor_Action(m_bubble.gameObject))) ;
        m_bubbleIsShowed = true ;
    }
    
    public void HideBubble()
    {
        if ( ! m_bubbleIsShowed )
            return ;
        
        // The flag is cleared only after the 0.3 second fade-out ends, so touches during the fade
        // are still ignored.
        Utils.DoAfter(this, MotionHelper.ChangeColor(Color.white, Utils.Transparent, 0.3f, Utils.SetColor_Action(m_bubble.gameObject)), () => {
            
            m_bubbleIsShowed = false ;
        }) ;
    }
    
    void Touched()
    {
        if ( m_bubbleIsShowed )
            return ;
        
        Singleton<Game01>.Instance.TouchBird(this) ;
    }
    
    public void FlyAway()
    {
        collider.enabled = false ;
        gameObject.GetComponent<SmoothMoves.BoneAnimation>().Play("Ptica_Letit") ;
        
        // pos
        float startX = UnityEngine.Random.Range(-Screen.width/2f, Screen.width/2f) ;
        Vector3 point = new Vector3(startX, Screen.height/2f + 100f, transform.position.z) ;
        
        // msg
        Singleton<iTweenGlobal>.Instance.MoveTo(gameObject, point, new TweenData() {
            Time = 2,
        }, () => {
            Destroy(gameObject) ;
        }) ;
    }
}
