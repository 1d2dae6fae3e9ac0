/*
 * Tracks the player's shield power-up: whether it is on, how many hits it has left, and whether a
 * new shield pickup may spawn. Activate fills the hits and turns it on. Hit spends one hit, then
 * blocks further spending for the level's HitDuration. A per-frame Update turns the shield off
 * once that window ends with no hits left, and it recomputes CanSpawn from distances travelled.
 * The Active and Hits setters raise their change events only when the value actually differs.
 */
using UnityEngine;

public class ShieldState {
    public ShieldState() {
        Reset();
    }

    public event ShieldEventHandler OnActiveChanged;
    public event ShieldEventHandler OnHitsChanged;

    public bool Active {
        get {
            return active;
        }
        private set {
            if(active == value) {
                return;
            }
            
            active = value; 
            ActiveChanged();
        }
    }

    public int Hits {
        get {
            return hits;
        }
        private set {
            if(hits == value) {
                return;
            }
            
            hits = value;
            HitsChanged();
        }
    }

    /// <summary>
    /// Fraction of hits left, e.g. 2 hits with MaxHits 4 gives 0.5.
    /// </summary>
    public float Amount {
        get {
            return (float)Hits / (float)Level.MaxHits;
        }
    }
    
    public bool CanSpawn {
        get;
        private set;
    }
    
    public GameObject HeldObject {
        get {
            return PowerUp.HeldObject;
        }
    }
    
    public GameObject EffectObject {
        get {
            return PowerUp.EffectObject;
        }
    }

    public PowerUp PowerUp {
        get {
            return PowerUpManager.Instance.GetPowerUp("Shield");
        }
    }

    public ShieldLevel Level {
        get;
        private set;
    }
    
    /// <summary>
    /// Called by the constructor; re-reads the current shield level before the other values are
    /// derived from it.
    /// </summary>
    public void Reset() {
        Level = PowerUpManager.Instance.GetShieldLevel();
        
        Hits = 0;
        CanSpawn = false;
        
        active = false;
        hitActive = false;

        // Negative starting distances let the gap checks pass from distance 0, e.g.
        // DistanceBetween 100 gives a gap of 100 at distance 0, so only DistanceUntil delays the
        // first spawn.
        lastSpawnDistance = -Level.DistanceBetween;
        lastActiveDistance = -Level.DistanceAfter;    

        // Raised by hand because the backing field is set directly and the Hits setter skips an
        // unchanged value.
        ActiveChanged();
        HitsChanged();
    }
    
    public void Activate() {
        Hits = Level.MaxHits;
        Active = true;
        
        StatManager.Instance.Add("shieldPickUps", 1);
    }
    
    /// <summary>
    /// Recording the spawn distance here restarts the DistanceBetween gap before the next pickup.
    /// </summary>
    public void Spawned() {
        lastSpawnDistance = GameManager.Instance.Player.DistanceTravelled;
        UpdateCanSpawn();
    }
    
    /// <summary>
    /// The use sound plays whenever hits remain, even when no hit is spent.
    /// </summary>
    public void Hit(bool removeHit = true) {
        if(Hits <= 0) {
            return;
        }

        PlayerState player = GameManager.Instance.Player;
        player.Controller.PlayOneShot(PowerUp.UseSound, 1f);

        // While a spent hit's HitDuration window runs, later hits cost nothing.
        if(hitActive || !removeHit) {
            return;
        }
        
        Hits -= 1;
        HitsChanged();
        
        lastHitTime = Time.time;
        hitActive = true;
    }
    
    public void Update() {
        UpdateActive();
        UpdateCanSpawn();
    }
    
    /// <summary>
    /// The shield turns off only when the window ends, and the distance is then recorded so
    /// DistanceAfter is counted from that point.
    /// </summary>
    private void UpdateActive() {
        if(hitActive && Time.time - lastHitTime >= Level.HitDuration) {
            hitActive = false;
            
            if(Hits <= 0) {
                Active = false;

                PlayerState player = GameManager.Instance.Player;
                lastActiveDistance = player.DistanceTravelled;
            }
        }
    }
    
    private void UpdateCanSpawn() {
        if(Active) {
            CanSpawn = false;
            return;
        }

        PlayerState p = GameManager.Instance.Player;

        float dist = p.DistanceTravelled;
        if(dist < Level.DistanceUntil) {
            CanSpawn = false;
            return;
        }
        
        float actDiff = dist - lastActiveDistance;
        float spaDiff = dist - lastSpawnDistance;
        
        // Both gaps must be met, measured from the last shield end and from the last spawn.
        CanSpawn =
            actDiff >= Level.DistanceAfter &&
            spaDiff >= Level.DistanceBetween;
    }
    
    private void ActiveChanged() {
        if(OnActiveChanged != null) {
            OnActiveChanged(this);
        }
    }
    
    private void HitsChanged() {
        if(OnHitsChanged != null) {
            OnHitsChanged(this);
        }
    }
    
    private bool active;
    private int hits;
    private bool hitActive;
    private float lastHitTime;
    private float lastActiveDistance;
    private float lastSpawnDistance;
}
