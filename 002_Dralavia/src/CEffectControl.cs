/*
 * Plays copies of template effect objects. Start sets every particle system in the templates to
 * play on awake and deactivates the templates. StartEffect clamps the index into range,
 * instantiates a copy beside the template under the same parent and activates it. When the longest
 * particle duration plus start lifetime is above zero, the copy gets a CAutoDestruct with that
 * lifetime. ChildObject chooses whether activation covers the whole hierarchy or only the object
 * itself.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Reflection;

[Obfuscation(Exclude = true)]
[AddComponentMenu("DRALAVIAEffects/EffectControl")]
[Obfuscation(Exclude = true)]
public class CEffectControl : MonoBehaviour
{
    public GameObject[] EffectObjects = null;
    public bool ChildObject = false;


    protected virtual void Start()
    {
        for (int i = 0; i < EffectObjects.Length; i++)
        {
            ParticleSystem[] ParticleEmitters = GetParticleSystem(EffectObjects[i]);
            if (ParticleEmitters != null)
            {
                for (int j = 0; j < ParticleEmitters.Length; j++)
                {
                    // Play on awake lets a copy start emitting when StartEffect activates it.
                    ParticleEmitters[j].playOnAwake = true;
                }
            }

            if (ChildObject)
            {
                EffectObjects[i].SetActiveRecursively(false);
            }
            else
            {
                EffectObjects[i].active = false;
            }
        }
    }

    public virtual void StartEffect(int _idx)
    {
        if (EffectObjects != null)
        {
            // Out-of-range indices are clamped, e.g. 7 with three templates uses index 2, and -1
            // uses 0.
            if (_idx >= EffectObjects.Length)
            {
                _idx = EffectObjects.Length - 1;
            }
            if (_idx < 0)
            {
                _idx = 0;
            }

            GameObject NewEffectObject = DuplicateEffect(EffectObjects[_idx]);
            SetGameObjectActive(NewEffectObject, true);
        }
    }

    protected virtual GameObject DuplicateEffect(GameObject _object)
    {
        GameObject NewEffectObject = null;

        if (EffectObjects != null)
        {
            // The copy is kept inactive while its parent and lifetime are set up, and only
            // StartEffect activates it.
            NewEffectObject = UnityEngine.Object.Instantiate(_object, _object.transform.position, _object.transform.rotation) as GameObject;
            SetGameObjectActive(NewEffectObject, false);
            NewEffectObject.transform.parent = _object.transform.parent;

            // The lifetime is measured on the template, not on the copy.
            float totalLifeTime = GetTotalifeTime(_object);
            if (totalLifeTime > 0)
            {
                CAutoDestruct DestructScript = NewEffectObject.AddComponent<CAutoDestruct>();
                DestructScript.LifeTime = totalLifeTime;
            }
        }

        return NewEffectObject;
    }

    protected virtual void SetGameObjectActive(GameObject _object, bool _value)
    {
        if (ChildObject)
        {
            _object.SetActiveRecursively(_value);
        }
        else
        {
            _object.active = _value;
        }
    }

    protected virtual ParticleSystem[] GetParticleSystem(GameObject _object)
    {
        ParticleSystem[] ParticleEmitters = null;

        if (_object)
        {
            if (ChildObject == false)
            {
                ParticleEmitters = (ParticleSystem[])_object.GetComponents<ParticleSystem>();
            }
            else
            {
                // The hierarchy is switched on for a moment because GetComponentsInChildren skips
                // inactive objects by default, and it is switched off again afterwards.
                _object.SetActiveRecursively(true);

                ParticleSystem oneParticle = _object.GetComponent<ParticleSystem>();
                ParticleSystem[] childParticle = _object.GetComponentsInChildren<ParticleSystem>();

                int idx = 0;
                if (oneParticle)
                {
                    idx++;
                }
                if (childParticle != null)
                {
                    idx += childParticle.Length;
                }

                // The result array holds the root's own system first, if there is one, followed by
                // the systems returned by GetComponentsInChildren.
                ParticleEmitters = new ParticleSystem[idx];
                int idx2 = 0;
                if (oneParticle)
                {
                    ParticleEmitters[0] = oneParticle;
                    idx2++;
                }

                for (int i = 0; i < childParticle.Length; i++)
                {
                    ParticleEmitters[idx2] = childParticle[i];
                    idx2++;
                }

                _object.SetActiveRecursively(false);
            }
        }

        return ParticleEmitters;
    }

    protected virtual float GetTotalifeTime(GameObject _object)
    {
        float totalLife = 0;
        float tmpTime = 0;

        ParticleSystem[] ParticleEmitters = GetParticleSystem(_object);

        if (ParticleEmitters != null)
        {
            for (int i = 0; i < ParticleEmitters.Length; i++)
            {
                // A system may emit for its duration, and its last particles then live for the
                // start lifetime, e.g. duration 2 s and start lifetime 1.5 s give 3.5 s. The
                // largest sum over all systems is returned.
                tmpTime = ParticleEmitters[i].duration + ParticleEmitters[i].startLifetime;

                if (tmpTime > totalLife)
                {
                    totalLife = tmpTime;
                }
            }
        }

        return totalLife;
    }
}
