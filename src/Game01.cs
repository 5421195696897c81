/*
 * Runs the bird matching game. At start it makes two copies of each bubble prefab, shuffles them
 * and gives one to each bird in the scene. Touches are then paired: the first touched bird is kept
 * in m_bird1, and the second touch compares bubble names. A match plays the good feedback, hides
 * both bubbles and sends both birds away. A mismatch plays the wrong feedback and hides both
 * bubbles again.
 */
using UnityEngine;
using System.Collections.Generic;

using Random = UnityEngine.Random ;

public class Game01 : Singleton<Game01>
{
    public List<GameObject> BubblesPrefabs ;
    
    public SoundSource2 TouchBirdSound ;
    public SoundSource2 GoodBirdsSound ;
    public SoundSource2 WrongBirdsSound ;
    
    Bird01 m_bird1 ;
    
    void InitializeBirds()
    {
        List<GameObject> randomBubbles = new List<GameObject>() ;
        BubblesPrefabs.ForEach( prefab => {
            GameObject tb1 = (GameObject) GameObject.Instantiate(prefab) ;
            tb1.name = Logs.Fmt("Bubble 1 - {0}", tb1.GetComponent<Bubble01>().name) ;
            
            GameObject tb2 = (GameObject) GameObject.Instantiate(prefab) ;
            tb2.name = Logs.Fmt("Bubble 2 - {0}", tb2.GetComponent<Bubble01>().name) ;
            
            randomBubbles.Add(tb1) ;
            randomBubbles.Add(tb2) ;
        }) ;
        
        
        randomBubbles = Randomizer.PermutateList(randomBubbles) ;
        
        Bird01[] birds = (Bird01[]) GameObject.FindObjectsOfType(typeof(Bird01)) ;
        // The scene must hold exactly twice as many birds as there are prefabs, for example 6
        // birds for 3 prefabs, or setup throws.
        if ( birds.Length != randomBubbles.Count )
            throw new BrokenLogicException("Birds and bubbles - bad count") ;

        for ( int i = 0 ; i < birds.Length ; ++i ) {
            var bird = birds[i] ;
            bird.SetBubble(randomBubbles[i].GetComponent<Bubble01>()) ;
        }
    }
    
    void Start()
    {
        InitializeBirds() ;
    }
    
    public void TouchBird(Bird01 bird)
    {
        TouchBirdSound.Play() ;
        bird.ShowBubble() ;
        
        // Bird01.Touched ignores a bird whose bubble is shown, and ShowBubble sets that flag at
        // once, so one bird cannot fill both slots.
        if ( m_bird1 == null ) {
            m_bird1 = bird ;
        } else {
            Bird01 bird1 = m_bird1 ;
            Bird01 bird2 = bird ;
            
            // The stored bird is cleared before the comparison so the next touch starts a new
            // pair.
            m_bird1 = null ;
            
            if ( bird1.BubbleName == bird2.BubbleName ) {
                
                Utils.DoWithDelay(this, 0.5f, () => {
                    GoodBirdsSound.Play() ;
                }) ;
                
                TellerIcon.IconAction.Good() ;
                GEvents.ActionEvent<ProgressTextHelper.ProgressAdd>.Call() ;
                
                // Hiding starts at 0.6 s with a 0.3 s fade, and FlyAway starts at 0.75 s, so the
                // birds leave while their bubbles are still fading.
                Utils.DoWithDelay(this, 0.6f, () => {
                    bird1.HideBubble() ;
                    bird2.HideBubble() ;
                }) ;
                
                Utils.DoWithDelay(this, 0.75f, () => {
                    bird1.FlyAway() ;
                    bird2.FlyAway() ;
                }) ;
                
            } else {
                
                Utils.DoWithDelay(this, 0.5f, () => {
                    WrongBirdsSound.Play() ;
                }) ;
                
                TellerIcon.IconAction.Wrong() ;
                Utils.DoWithDelay(this, 0.5f, () => {
                    bird1.HideBubble() ;
                    bird2.HideBubble() ;
                }) ;
            }
        }
    }
}
