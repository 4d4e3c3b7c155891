using UnityEngine;
using UnityEngine.UI;

public class EmojiTrophyInfo : MonoBehaviour
{
    [SerializeField]
    Text header;

    [SerializeField]
    Text info;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(string _name, string _infoText)
    {
        header.text = _name;
        info.text = _infoText;
    }
}
