/*
 * A pooled popup that shows one message with an optional score, sound, particles and tweens, and
 * reports back to its controller when it finishes. Awake caches the child tweeners, the score
 * label's position tween and the particle systems once, so children added afterwards are not
 * played. Activate fills the labels, lays them out, aims the score tween at ScoreTarget, then
 * starts audio, particles and tweens. Complete resets the tweens, returns the object to the pool
 * and asks the controller for the next queued popup, which the nextNotification flag limits to
 * once per activation.
 */
using System;
using UnityEngine;

public class Notification : MonoBehaviour
{
    public UIRoot Root;
    public Transform ScoreTarget;
    public string Text;
    public string Score;
    public bool PlaySound = false;
    public int SoundDelay = 0;
    
    public UILabel TextLabel;
    public UILabel ScoreLabel;
    public UITablePositioned LayoutTable;
    
    private TweenPosition tweenScore;
    private UITweener[] tweens;
    private NotificationController controller;
    private bool nextNotification;
    private ParticleSystem[] particles;
    
    void Awake ()
    {
        tweens = GetComponentsInChildren<UITweener>();
        // Stays null when there is no score label or it has no TweenPosition, and Activate then
        // skips retargeting.
        tweenScore = ScoreLabel != null ? ScoreLabel.GetComponent<TweenPosition>() : null;
        particles = GetComponentsInChildren<ParticleSystem>();
    }
    
    public virtual void Activate (NotificationController controller)
    {
        gameObject.SetActive(true);
        nextNotification = false;
        this.controller = controller;
        
        // A null or empty Text leaves whatever text the label already holds.
        if (TextLabel != null && Text != null && Text.Length > 0) TextLabel.text = Text.ToLower();
        if (ScoreLabel != null && Score != null && Score.Length > 0) ScoreLabel.text = Score.ToLower();
        if (LayoutTable != null) LayoutTable.Reposition();
        
        if (tweenScore != null)
        {
            // The tween moves the label from where it sits now to ScoreTarget's world position,
            // converted into the label parent's space because the tween works in local
            // coordinates; ScoreTarget must be set first, which the controller does before calling
            // Activate.
            tweenScore.from = ScoreLabel.transform.localPosition;
            tweenScore.to = ScoreLabel.transform.parent.InverseTransformPoint(ScoreTarget.position);
        }
        
        PlayAudio();
        PlayParticles();
        PlayTweens();
    }
    
    public virtual void NextNotification ()
    {
        // Set after the first call, so a second call during the same activation does not advance
        // the controller's queue again.
        if (nextNotification) return;
        
        if (controller != null)
        {
            controller.NextNotification();
        }
        
        nextNotification = true;
    }
    
    public virtual void Complete ()
    {
        // Resetting before the object goes back to the pool lets the next activation start every
        // tween from its beginning.
        ResetTweens();
        Singleton<ObjectPool>.Instance.ReturnObject(gameObject, false);
        NextNotification();
    }
    
    private UILabel GetLabel (string name)
    {
        Transform t = transform.Find("Table/" + name);
        if (t == null) return null;
        return t.GetComponent<UILabel>();
    }
    
    private void PlayAudio ()
    {
        if (!PlaySound || audio == null) return;
        // This AudioSource.Play overload takes the delay in samples, not seconds.
        audio.Play((ulong)SoundDelay);
    }
    
    private void PlayTweens ()
    {
        foreach (UITweener tween in tweens)
        {
            tween.Play(true);
        }
    }
    private void ResetTweens ()
    {
        foreach (UITweener tween in tweens)
        {
            tween.Reset();
        }
    }
    
    private void PlayParticles ()
    {
        foreach (ParticleSystem particle in particles)
        {
            // Stopping and clearing first makes a reused pooled object restart its particles from
            // nothing instead of continuing old ones.
            particle.Stop();
            particle.Clear();
            particle.Play();
        }
    }
}
