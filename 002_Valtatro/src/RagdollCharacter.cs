using UnityEngine;
using System.Collections.Generic;

public class RagdollCharacter : MonoBehaviour 
{
    public float Torque = 10.0f;
    public Rigidbody Root;
    public Rigidbody Board;
    public Rigidbody Shield;
    public Rigidbody CoinMagnet;
    public Gradient BurnGradient;
    public float BurnValue;
    public GameObject BurnExplosion;
    
    private Dictionary<string, Transform> transformMap;
    private Rigidbody[] rigidbodies;
    private AudioSource audioSource;
    private RandomSound sound;
    private Renderer[] renderers;
    private GameObject explosionObject;
    
	void Awake () 
    {
        // PopulateTransforms needs Root assigned before Awake runs; the component caches cover
        // only the children present at this point.
        PopulateTransforms();
        rigidbodies = GetComponentsInChildren<Rigidbody>();
        audioSource = GetComponentInChildren<AudioSource>();
        sound = GetComponent<RandomSound>();
        renderers = GetComponentsInChildren<Renderer>();
	}
	
	void Start () 
    {
	
	}
	
	void Update () 
    {
        UpdateColor();
	}
    
    void OnDestroy()
    {
        // Returns the explosion to the pool only while it is still active.
        if (explosionObject != null && explosionObject.activeSelf)
            Singleton<ObjectPool>.Instance.ReturnObject(explosionObject, true);
    }

    public void PlaySound()
    {
        if (sound != null)
            sound.Play(audioSource);
    }
    
    public void ResetState()
    {
        foreach (Rigidbody rb in rigidbodies)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            // Every rigidbody has its velocities zeroed and its kinematic flag switched on and
            // back off, leaving all of them non-kinematic.
            rb.isKinematic = true;
            rb.isKinematic = false;
        }

        this.animation.Rewind();
        
        BurnValue = 0.0f;
    }
    
    public void SetTransforms(GameObject source, Transform board, GameObject shield, GameObject coinMagnet)
    {
        // copy root transform
        this.transform.localPosition = source.transform.position;
        this.transform.localRotation = source.transform.rotation;
        this.transform.localScale = source.transform.localScale;

        // copy board transform
        Board.transform.localPosition = board.localPosition;
        Board.transform.localRotation = board.localRotation;
        Board.transform.localScale = board.localScale;

        // copy shield transform
        if (shield != null)
        {
            Shield.gameObject.SetActive(true);
            Shield.transform.position = shield.transform.position;
            Shield.transform.rotation = shield.transform.rotation;
        }
        else
        {
            Shield.gameObject.SetActive(false);
        }

        // copy coin magnet transform
        if (coinMagnet != null)
        {
            CoinMagnet.gameObject.SetActive(true);
            CoinMagnet.transform.position = coinMagnet.transform.position;
            CoinMagnet.transform.rotation = coinMagnet.transform.rotation;
        }
        else
        {
            CoinMagnet.gameObject.SetActive(false);
        }

        // copy body part transforms
        Transform[] destTransforms = source.GetComponentsInChildren<Transform>();
        foreach (Transform dt in destTransforms)
        {
            // Parts are matched by name only; source children with no same-named transform under
            // Root are ignored.
            if (!transformMap.ContainsKey(dt.name))
                continue;

            Transform t = transformMap[dt.name];
            t.localRotation = dt.localRotation;
            t.localPosition = dt.localPosition;
            t.localScale = dt.localScale;
        }
    }
    
    public void AddForce(Vector3 force)
    {
        Root.AddForce(force);
        Board.AddForce(force);
        
        if (Shield.gameObject.activeInHierarchy)
        {
            Shield.AddForce(force);
        }

        if (CoinMagnet.gameObject.activeInHierarchy)
        {
            CoinMagnet.AddForce(force);
        }
    }
    
    public void AddRandomForces(float force, float torque)
    {
        // The root only gets a random torque, while the board and any active shield or magnet also
        // get a random force.
        Root.AddTorque(VectorUtils.RandomVector3(torque));
        Board.AddForce(VectorUtils.RandomDirectionXZ(force));
        Board.AddTorque(VectorUtils.RandomVector3(torque));
        
        if (Shield.gameObject.activeInHierarchy)
        {
            Shield.AddForce(VectorUtils.RandomDirectionXZ(force));
            Shield.AddTorque(VectorUtils.RandomVector3(torque));
        }

        if (CoinMagnet.gameObject.activeInHierarchy)
        {
            CoinMagnet.AddForce(VectorUtils.RandomDirectionXZ(force));
            CoinMagnet.AddTorque(VectorUtils.RandomVector3(torque));
        }
    }
    
    public void Burn()
    {
        this.animation.Play();

        // create the explosion
        explosionObject = Singleton<ObjectPool>.Instance.GetObject(BurnExplosion, true);
        FollowTarget follow = explosionObject.GetComponent<FollowTarget>();
        follow.Target = Root.transform;
        follow.UpdateNow();
        Explosion explosion = explosionObject.GetComponent<Explosion>();
        explosion.Play();
    }

    private void UpdateColor()
    {
        // BurnValue 0 picks the gradient's start colour and 1 its end; every renderer's material
        // gets that colour as _TintColor.
        Color color = BurnGradient.Evaluate(BurnValue);
        foreach (Renderer r in renderers)
        {
            r.material.SetColor("_TintColor", color);    
        }
    }
    
    private void PopulateTransforms()
    {
        transformMap = new Dictionary<string, Transform>();
        
        Transform[] sourceTransforms = Root.GetComponentsInChildren<Transform>();
        foreach (Transform t in sourceTransforms)
        {
            // When several descendants share a name, the first one found keeps the entry.
            if (transformMap.ContainsKey(t.name))
                continue;
            
            transformMap.Add(t.name, t);
        }
    }
}
