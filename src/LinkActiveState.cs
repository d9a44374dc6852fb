/*
 * Mirrors this object's active state onto other objects: they are switched on when it is enabled
 * and off when it is disabled.
 */
using UnityEngine;


 public class LinkActiveState : MonoBehaviour
{   
    public GameObject[] linkedObjects;
    
    // Use this for initialization
    void Start ()
    {
        // Syncs once at startup with this object's state in the hierarchy, after Unity has already
        // called OnEnable.
        for( int i = 0; i < linkedObjects.Length; i++ )
        {
            linkedObjects[ i ].SetActive( gameObject.activeInHierarchy );
        }
    }

    private void OnEnable()
    {
        for( int i = 0; i < linkedObjects.Length; i++ )
        {
            if( linkedObjects[ i ] != null )
            {
                linkedObjects[ i ].SetActive( true );
            }
        }
    }

    private void OnDisable()
    {
        for( int i = 0; i < linkedObjects.Length; i++ )
        {
            if( linkedObjects[ i ] != null )
            {
                linkedObjects[ i ].SetActive( false );
            }

        }
    }
}
