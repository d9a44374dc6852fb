/*
 * Slides this object into view from one side and out toward the other with iTween, driven by a
 * direction string. Start fixes a center position, hides the object and builds four iTween
 * argument tables. MoveIn shows the object at center and tweens it from an offscreen point, and
 * Moveout tweens it away. The _movedIn flag makes MoveIn work only while the object is out and
 * Moveout only while it is in. A direction containing neither "left" nor "right" changes nothing.
 */
using UnityEngine;
using System.Collections;

public class PlanetHelperScript : MonoBehaviour
{
    private Vector3 _centerPosition;
    private bool _movedIn;

    private Hashtable moveInRightArgs = new Hashtable();
    private Hashtable moveInLeftArgs = new Hashtable();

    private Hashtable moveOutLeftArgs = new Hashtable();
    private Hashtable moveOutRightArgs = new Hashtable();

    public SoundIds switchSound;
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
    // Use this for initialization
    void Start()
    {
        // The center is captured before any tween runs. Because the object is then deactivated,
        // MoveIn must reactivate it.
        transform.position = new Vector3(1.5f, -0.3f, 10);
        _centerPosition = transform.position;
        gameObject.SetActive(false);
        // Each table uses local coordinates and an easeOutBack curve. With MoveFrom the position
        // is the tween's start, and with MoveTo it is the tween's end.
        moveInRightArgs.Add("easeType",iTween.EaseType.easeOutBack);
        moveInRightArgs.Add("position",new Vector3(-8,-5,10));
        moveInRightArgs.Add("islocal",true);
        moveInRightArgs.Add("movetopath",false);
        
        moveInLeftArgs.Add("easeType",iTween.EaseType.easeOutBack);
        moveInLeftArgs.Add("position",new Vector3(8,-5,10));
        moveInLeftArgs.Add("islocal",true);
        moveInLeftArgs.Add("movetopath",false);

        moveOutLeftArgs.Add("easeType",iTween.EaseType.easeOutBack);
        moveOutLeftArgs.Add("position",new Vector3(15,-4,10));
        moveOutLeftArgs.Add("islocal",true);
        moveOutLeftArgs.Add("movetopath",false);
        
        moveOutRightArgs.Add("easeType",iTween.EaseType.easeOutBack);
        moveOutRightArgs.Add("position",new Vector3(-15,-4,10));
        moveOutRightArgs.Add("islocal",true);
        moveOutRightArgs.Add("movetopath",false);
        
        _movedIn = false;

    }

    public void MoveIn(string currentDirection)
    {
        if(!_movedIn)
        {
            // "left" is tested first, so a string containing both words counts as left. Left
            // enters from (-8,-5,10) and exits toward (15,-4,10), and right mirrors both.
            if(currentDirection.Contains("left"))
            {
                _movedIn = true;
                // Snapping back to center first makes center the end point of the MoveFrom, even
                // after an exit left the object offscreen.
                transform.position = _centerPosition;
                gameObject.SetActive(true);
                // Halting any running tween keeps an unfinished exit from competing with the new
                // entrance.
                iTween.Stop(gameObject);
                iTween.MoveFrom(gameObject,moveInRightArgs);
                AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(switchSound), false);
            }
            else if(currentDirection.Contains("right"))
            {
                _movedIn = true;
                transform.position = _centerPosition;
                gameObject.SetActive(true);
                iTween.Stop(gameObject);
                iTween.MoveFrom(gameObject,moveInLeftArgs);
                AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(switchSound), false);
            }
        }
    }

    public void Moveout(string currentDirection)
    {
        if(_movedIn)
        {
            if(currentDirection.Contains("left"))
            {
                _movedIn = false;
                iTween.Stop(gameObject);
                iTween.MoveTo(gameObject, moveOutLeftArgs);
            }
            else if(currentDirection.Contains("right"))
            {
                _movedIn = false;
                iTween.Stop(gameObject);
                iTween.MoveTo(gameObject, moveOutRightArgs);
            }
        }
    }
    
    private IEnumerator HideObj(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        gameObject.SetActive(false);
    }
}
