/*
 * Plays a scripted chat log. activateFile reads an XML text asset from Resources into a list of
 * posts, slides the window up and shows the first post. Each later click in Update shows the next
 * post by trading two chatboxes: one rests at the post height and the other waits below. When
 * every post is shown and neither box is moving, the close button becomes usable, and closing
 * sends chatWindowClosed to the object given to activateFile. Input is ignored while the game is
 * locked, but the chatboxes' clipping rectangle still follows the window every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralChatWindow : MonoBehaviour
{
    public string[] spriteNames;
    public Sprite[] sprites;

    protected int _currentPostIndex;

    public float offBottom = -8f;
    public float post = -.6875f;
    public float offTop = 6.625f;

    public SpriteRenderer closeButtonSprite;
    public SelranexButton closeButton;
    public Sprite inactiveSprite;
    public Sprite normalSprite;

    protected GameObject _closeTarget;

    protected List<ChatPost> _posts = new List<ChatPost>();

    public tk2dTextMesh titleText;

    public Chatbox chatbox1;
    public Chatbox chatbox2;

    protected Chatbox postBox;
    protected Chatbox offBox;

    public Vector2 windowRectLowerLeft = new Vector2(-19f, -11.25f);
    public Vector2 windowRectSize = new Vector2(38, 22.5f);

    public bool isUp;
    public float yCoord = -8;

    public AudioClip clickSound;
    
    /// <summary>
    /// spriteNames and sprites are parallel arrays read by index in getSprite, so their lengths
    /// must match.
    /// </summary>
    void Start ()
    {
        if(spriteNames.Length != sprites.Length)
        {
            Debug.LogError("Chat window sprites list does not correspond to sprite names list.");
        }
    }

    public void activateFile(GameObject closeTarget, string filename, string title)
    {
        _closeTarget = closeTarget;

        _posts.Clear();

        TextAsset chatlog = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
        xml.LoadXml(chatlog.text);

        // These are declared outside the loop, so a post that lacks a name, posts, since or sprite
        // attribute keeps the previous post's value. Until some post sets them, the placeholders
        // here are used.
        string username = string.Empty;
        string posts = "x";
        string since = "xxxx";
        Sprite logoSprite = null;

        foreach (System.Xml.XmlElement item in xml.GetElementsByTagName("post"))
        {
            if(item.HasAttribute("name"))
            {
                username = item.GetAttribute("name");

                // The "[enemy]" placeholder is replaced by the current enemy's name here, and by
                // its sprite below.
                if(username == "[enemy]")
                {
                    username = DungeonEnemy.currentEnemyName;
                }
            }

            if(item.HasAttribute("posts"))
            {
                posts = item.GetAttribute("posts");
            }

            if(item.HasAttribute("since"))
            {
                since = item.GetAttribute("since");
            }

            if(item.HasAttribute("sprite"))
            {
                string spriteName = item.GetAttribute("sprite");

                if(spriteName == "[enemy]")
                {
                    logoSprite = DungeonEnemy.currentEnemySprite;
                }
                else
                {
                    logoSprite = SpriteLookup.getSprite(spriteName);
                }
            }

            // The body text is taken only from the post element's first child node, trimmed.
            string chatline = item.FirstChild.InnerText.Trim();

            ChatPost post = new ChatPost();
            post.userName = username;
            post.bodyText = chatline;
            post.posts = posts;
            post.userSince = since;
            post.sprite = logoSprite;

            _posts.Add(post);
        }

        if(_posts.Count == 0)
        {
            Debug.LogError("Chatlog had zero post elements.");
        }

        _currentPostIndex = 0;
        closeButton.enabled = false;

        isUp = true;

        titleText.text = title;
        titleText.Commit();

        iTween.MoveTo(this.gameObject, iTween.Hash("y", yCoord, "time", .5f));

        // Both boxes are stopped and reset before the first post: chatbox1 sits at the post height
        // and chatbox2 waits at offBottom.
        chatbox1.stopMoving();
        chatbox1.transform.localPosition = new Vector3(chatbox1.transform.localPosition.x, post, chatbox1.transform.localPosition.z);
        chatbox2.stopMoving();
        chatbox2.transform.localPosition = new Vector3(chatbox2.transform.localPosition.x, offBottom, chatbox2.transform.localPosition.z);
        postBox = chatbox1;
        offBox = chatbox2;
        // The index moves past each post as it is applied, so it counts the posts already shown.
        postBox.applyPost(_posts[_currentPostIndex++]);
        postBox.moveTo(post);
    }

    void Update ()
    {
        // This reads the enabled state left by the previous frame, because the state is recomputed
        // further down.
        if(closeButton.enabled && InputMan.mouseUp)
        {
            closeButtonPressed();
        }

        // The clipping rectangle is (x, y, width, height) in world space. With the window at (0,
        // -8) and the default values, it is (-19, -19.25, 38, 22.5).
        Vector2 worldWindowRect = (Vector2)transform.position + windowRectLowerLeft;
        Vector4 bounds = new Vector4(worldWindowRect.x, worldWindowRect.y, windowRectSize.x, windowRectSize.y);
        chatbox1.updateRenderBounds(bounds);
        chatbox2.updateRenderBounds(bounds);

        if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) return;

        bool isFinished = !chatbox1.moving && !chatbox2.moving;

        // The close button is usable only once all posts are shown and both boxes are still. A
        // sprite that already differs from the inactive one is left unchanged.
        if(isUp && isFinished && _currentPostIndex >= _posts.Count)
        {
            closeButton.enabled = true;

            if(closeButtonSprite.sprite == inactiveSprite)
            {
                closeButtonSprite.sprite = normalSprite;
            }
        }
        else
        {
            closeButton.enabled = false;
            closeButtonSprite.sprite = inactiveSprite;
        }

        // A click advances the log: the waiting box takes the next post and rises from offBottom
        // to post while the shown box moves up to offTop. Then the two boxes swap roles.
        if(isUp && isFinished && InputMan.mouseUp && _currentPostIndex < _posts.Count)
        {
            GlobalAudio.instance.audio.PlayOneShot(clickSound);
            offBox.applyPost(_posts[_currentPostIndex++]);
            Chatbox nextPostBox;
            if(postBox == null) nextPostBox = chatbox2;
            else
            {
                nextPostBox = postBox;

                postBox.moveTo(offTop);
            }
            offBox.transform.localPosition = new Vector3(offBox.transform.localPosition.x,
                                                               offBottom, offBox.transform.localPosition.z);
            offBox.moveTo(post);

            postBox = offBox;
            offBox  = nextPostBox;
        }

        // A click during movement snaps both boxes to their targets instead of advancing.
        if(isUp && !isFinished && InputMan.mouseUp)
        {
            if(chatbox1.moving)  chatbox1.finishMoveNow();
            if(chatbox2.moving) chatbox2.finishMoveNow();
        }
    }

    public void closeButtonPressed()
    {
        if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) return;
        
        if(isUp)
        {
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
            isUp = false;
            // The window slides down to y = -48. isUp stays false until activateFile runs again,
            // which blocks further clicks until then.
            iTween.MoveTo(this.gameObject, iTween.Hash("y", -48, "time", .5f));
            _closeTarget.SendMessage("chatWindowClosed");
        }
    }

    protected Sprite getSprite(string spriteName)
    {
        // Finds the name in spriteNames and returns the sprite at the same index. An unknown name
        // is logged and gives null.
        int spriteIndex = System.Array.IndexOf(spriteNames, spriteName);
        if(spriteIndex == -1)
        {
            Debug.LogError("Unknown sprite requested by chat log: " + spriteName);
            return null;
        }
        return sprites[spriteIndex];
    }
}
