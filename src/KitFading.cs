/*
 * Draws sets of meshes that fade out and slide along z, without keeping their GameObjects.
 * AddFadingKit merges the given MeshFilters into one world-space mesh with its own material copy,
 * held in a Fader. KitFading.Update advances every Fader each frame and runs its OnComplete once
 * the fade time has passed. It then drops the Fader from the static list. AddFadingKit reads
 * instance.enemyMat, so a KitFading must have run Awake first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class Fader
{
    Mesh combinedMesh = new Mesh( );
    Matrix4x4 matrix = Matrix4x4.identity;
    Quaternion rot = Quaternion.identity;
    Color sharedCol = Color.white;

    MeshFilter[] meshArr;
    Material sharedMat;
    Vector3 pos;

    float fadeTimer = 0.0f;

    public System.Action OnComplete;

    public Fader( MeshFilter[] _meshArr, Material _sharedMat, Action _OnComplete )
    {
        meshArr = _meshArr;
        // A per-Fader copy, so changing its alpha leaves other users of the material untouched.
        sharedMat = GameObject.Instantiate( _sharedMat );

        int numMeshes = meshArr.Length;
        CombineInstance[] combine = new CombineInstance[numMeshes];
        for ( int i = 0; i < numMeshes; i++ ) {
            combine[i].mesh = meshArr[i].sharedMesh;
            // The transforms bake each part into world space, and pos starts at zero, so the
            // combined mesh first draws where the originals stood.
            combine[i].transform = meshArr[i].transform.localToWorldMatrix;
        }

        combinedMesh.CombineMeshes( combine );

        OnComplete = _OnComplete;
    }

    public bool Update( float translationSpeed, float totalFadeTime )
    {
        // Alpha eases from 1 to 0 as fadeTimer goes from 0 to totalFadeTime.
        sharedCol.a = EasingFunction.EaseInExpo( 1.0f, 0.0f, fadeTimer / totalFadeTime );
        sharedMat.color = sharedCol;

        pos.z += translationSpeed * Time.deltaTime;

        // DrawMesh lasts one frame only, so the kit disappears once Update stops being called for
        // it.
        Graphics.DrawMesh( combinedMesh, pos, rot, sharedMat, LayerMask.NameToLayer( "BG" ) );
        fadeTimer += Time.deltaTime;
        if ( fadeTimer > totalFadeTime ) {
            // The fade is over: its material copy and combined mesh go with it.
            GameObject.Destroy( sharedMat );
            GameObject.Destroy( combinedMesh );
        }
        // True tells KitFading to run OnComplete and remove this Fader.
        return fadeTimer > totalFadeTime;
    }
}

public class KitFading : MonoBehaviour
{
    public static KitFading instance = null;

    static List<Fader> fadingKits = new List<Fader>( );

    /// <summary>
    /// Mirrors fadingKits.Count; AddFadingKit and RemoveFadingKit keep it in step.
    /// </summary>
    static int count = 0;

    public static void AddFadingKit( MeshFilter[] filters, Action _OnComplete )
    {
        fadingKits.Add( new Fader( filters, instance.enemyMat, _OnComplete ) );
        count++;
    }

    static void RemoveFadingKit( Fader _fade )
    {
        fadingKits.Remove( _fade );
        count--;
    }

    [SerializeField]
    float fadeTime;
    [SerializeField]
    float fadeTranslationSpeed;

    void Awake( )
    {
        instance = this;
        // Copies the inspector material once here, and each Fader then copies this copy again.
        enemyMat = GameObject.Instantiate( enemyMat );
    }

    [SerializeField]
    Material enemyMat;

    void Update( )
    {
        for ( int i = 0; i < count; i++ ) {
            if ( fadingKits[i].Update( fadeTranslationSpeed, fadeTime ) ) {
                if ( fadingKits[i].OnComplete != null ) {
                    fadingKits[i].OnComplete( );
                }
                // The i-- makes the item that shifts into slot i get processed in the same pass.
                // Count drops with the removal, so the loop bound stays right.
                RemoveFadingKit( fadingKits[i--] );
            }
        }
    }

}
