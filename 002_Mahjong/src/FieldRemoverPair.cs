/*
 * Animates the removal of a matched pair of tiles. Both tiles are made non-clickable and set to z
 * -1. Each one then flies to their midpoint on a path bowed sideways, is deactivated, and sets off
 * the shared particle effects and a tile sound. idExecution lets StopAll abort the flights, which
 * still hide their tiles but skip the explosion. idTrack lets only the newest TrackWorkParticle
 * deactivate particle systems that have finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FieldRemoverPair : MonoBehaviour
    {
    public float timeoutMove;
    public Color colorRemove;
    public ParticleSystem[] particles;
    Transform parentExplosion;
    int idTrack;
    int idExecution;


    /// <summary>
    /// Example: tiles at local x 0 and 6 with equal y and z give a half-distance of 3 and a
    /// midpoint at x 3.
    /// </summary>
    public void Remove(TileUnity tileA, TileUnity tileB)
        {
        PrepareTileForRemove(tileA);
        PrepareTileForRemove(tileB);

        // The signs make each tile bow away from the other before the two meet; when the x values
        // are equal, tile B gets the negative sign.
        float PiA = Mathf.PI;
        float PiB = Mathf.PI;
        if (tileA.Node.localPosition.x < tileB.Node.localPosition.x)
            {
            PiA *= -1;
            }
        else
            {
            PiB *= -1;
            }
        float distance = Vector3.Distance(tileA.Node.localPosition, tileB.Node.localPosition) / 2;
        // The half-distance is both the sideways amplitude and the input to MoveTile's duration,
        // so it is clamped to 1.5..4.
        distance = Mathf.Clamp(distance, 1.5f, 4f);
        Vector3 pointCenter = (tileA.Node.localPosition + tileB.Node.localPosition) / 2;

        StartCoroutine(MoveTile(tileA.Node, pointCenter, PiA, distance));
        StartCoroutine(MoveTile(tileB.Node, pointCenter, PiB, distance));
        }
    /// <summary>
    /// Only systems that are still playing are stopped and hidden. Incrementing idExecution makes
    /// every running MoveTile hide its tile without an explosion.
    /// </summary>
    public void StopAll()
        {
        for (int i = 0; i < particles.Length; i++)
            {
            if (particles[i].isPlaying)
                {
                particles[i].Stop();
                particles[i].gameObject.SetActive(false);
                }
            }

        idExecution++;
        }
    void Start()
        {

        }
    void PrepareTileForRemove(TileUnity tile)
        {
        // Setting IsPlaying to false also disables the tile's collider.
        tile.IsPlaying = false;
        tile.SimpleButton.Enabled = false;
        var pos = tile.Node.localPosition;
        pos.z = -1;
        tile.Node.localPosition = pos;
        }
    IEnumerator MoveTile(Transform node, Vector3 to, float Pi, float distance)
        {
        // Because Remove passes a distance of at least 1.5, this always gives 0.7 s for its calls.
        float timeout = Mathf.Clamp(distance * 0.5f, 0.4f, 0.7f);
        float counterTime = 0;
        Vector3 from = node.localPosition;
        int id = idExecution;
        while (id == idExecution && counterTime < timeout)
            {
            if ((counterTime += Time.deltaTime) > timeout)
                {
                counterTime = timeout;
                }
            // q is squared, so the flight eases in. Since sin(q*Pi) is 0 at both q 0 and q 1, the
            // tile starts and ends on the straight line, and at q 0.5 it is offset by the full
            // distance.
            float q = Mathf.Pow(counterTime / timeout, 2);
            Vector3 position = Vector3.Lerp(from, to, q);
            position.x += Mathf.Sin(q * Pi) * distance;
            node.localPosition = position;
            yield return null;
            }
        // The tile is hidden whether its flight finished or was aborted.
        node.gameObject.SetActive(false);
        if (id == idExecution)
            {
            ShowExplosion(node);
            }
        }
    void ShowExplosion(Transform node)
        {
        // The first explosion creates a holder under this object and moves every particle system
        // into it, so positioning the holder places them all.
        if (parentExplosion == null)
            {
            parentExplosion = new GameObject("Particle system").transform;
            parentExplosion.SetParent(transform);
            for (int i = 0; i < particles.Length; i++)
                {
                particles[i].transform.SetParent(parentExplosion);
                }
            }
        SetPositionExplosion(node);
        for (int i = 0; i < particles.Length; i++)
            {
            particles[i].gameObject.SetActive(true);
            // Rotate adds to the current rotation, so the orientation varies from play to play.
            particles[i].transform.Rotate(RandomVector(0, 360));
            particles[i].transform.localPosition = RandomVector(-0.6f, 0.6f);
            particles[i].Play();
            }

        SoundController.instance.PlayTiles();
        StartCoroutine(TrackWorkParticle(1f));
        }
    IEnumerator TrackWorkParticle(float waitBefore)
        {
        // A new id supersedes any earlier tracker, which then stops at its next check.
        int id = ++idTrack;
        bool playing = true;

        yield return new WaitForSeconds(waitBefore);

        // Runs every frame until no active system is still playing, deactivating each one that has
        // stopped.
        while (id == idTrack && playing)
            {
            playing = false;
            for (int i = 0; i < particles.Length; i++)
                {
                if (particles[i].gameObject.activeSelf)
                    {
                    if (particles[i].isPlaying)
                        {
                        playing = true;
                        }
                    else
                        {
                        particles[i].gameObject.SetActive(false);
                        }
                    }
                }

            yield return null;
            }
        }
    void SetPositionExplosion(Transform node)
        {
        Vector3 position = node.position;
        // The holder is placed 0.1 lower in world z than the tile.
        position.z -= 0.1f;

        parentExplosion.position = position;
        }
    Vector3 RandomVector(float min, float max)
        {
        return new Vector3(UnityEngine.Random.Range(min, max), UnityEngine.Random.Range(min, max), UnityEngine.Random.Range(min, max));
        }
    }
