/*
 * Builds a spinning saw under this object by cloning a scene object named "s" plus SawTemplate (1
 * to 10) and one named "Particle" plus ParticleIndex (0 or 1). It then rotates the saw every
 * physics step. The object's own x scale is saved in Scale and reset to 1, so only the clones
 * carry that size. Speed, SawTemplate or ParticleIndex left at -1 are chosen at random in Start.
 */
using System;
using UnityEngine;

public class SawScript : MonoBehaviour
{
    public float Scale;
    private float Sign;
    private GameObject Saw;
    public float Speed = -1;
    public int SawTemplate = -1;
    public int ParticleIndex = -1;
    public float End = -1;

    private void Start()
    {
        // Range(0, 100) returns an int from 0 to 99, so even and odd results give each spin
        // direction half the time.
        Sign = (UnityEngine.Random.Range(0, 100) % 2 == 0 ? -1 : 1);

        Scale = transform.localScale.x;
        transform.localScale = new Vector3(1, 1, 1);

        if (Speed == -1)
        {
            Speed = UnityEngine.Random.Range(100, 300);
        }

        if (SawTemplate == -1)
        {
            SawTemplate = UnityEngine.Random.Range(1, 11);
        }

        Saw = Instantiate(GameObject.Find("s" + SawTemplate), Vector3.zero, Quaternion.identity, transform);

        Saw.transform.localPosition = new Vector3(0, 0, 2f);
        Saw.transform.localScale = new Vector3(Scale, Scale, Scale);

        if (ParticleIndex == -1)
        {
            ParticleIndex = UnityEngine.Random.Range(0, 2342341) % 2;
        }

        var Particle = Instantiate(GameObject.Find("Particle" + ParticleIndex), Vector3.zero, Quaternion.identity, transform);
        Particle.transform.localScale = new Vector3(Scale, Scale, Scale) * (ParticleIndex == 0 ? 4f : 1.3f);
        Particle.transform.localPosition = new Vector3(0, 0, 5f);
    }

   
    private void FixedUpdate()
    {
        // Time.deltaTime inside FixedUpdate equals the fixed timestep, so the saw turns Speed
        // degrees per second.
        Saw.transform.Rotate(0, 0, Sign * Speed * Time.deltaTime);
    }
}
