/*
 * Turns its transform each frame by vector times speed times deltaTime in the chosen space. With
 * randomOffset, Start first turns it by vector times a random whole number from 0 to 359.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField] float speed;
    [SerializeField] Vector3 vector;
    [SerializeField] bool randomOffset = false;
    private Transform myTrans;
    private Vector3 newEulerAngle;
    
    [SerializeField] Space space;
    

    void Start()
    {
        myTrans = transform;
        
        if (randomOffset)
        {
            myTrans.Rotate(vector * Random.Range(0, 360));
        }
    }
    void Update()
    {
        myTrans.Rotate(vector * speed * Time.deltaTime, space);
    }
}
