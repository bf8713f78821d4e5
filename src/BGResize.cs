/*
 * Stretches a background to fill the UI camera's view, once at Start and only when
 * GameUtil.GetAspect parses to 2.0 or more. It takes the orthographic view's world width and
 * height and divides them by the sprite size, using either its own sprite or the sizes of its
 * child sprites. It then raises the smaller of the two scale factors to the average of both, so
 * the stretch is less uneven. Narrower aspects leave the scale untouched.
 */
using UnityEngine;

public class BGResize : MonoBehaviour
{
    public GameObject goCam;
    public bool isSpriteRendererMode = true;

    void Start()
    {
        float a_width = float.Parse(GameUtil.GetAspect());
        if (a_width >= 2.0f)
        {
           
            if(goCam == null)
            {
                goCam = GameObject.Find("UI_Camera");
                if(goCam == null)
                {
                    goCam = GameObject.FindGameObjectWithTag("ui_cam");
                }
            }

            var camera_temp = goCam.GetComponent<Camera>();

            // An orthographic size is half the view height. For example, size 5 on a 2340x1080
            // screen gives a height of 10 and a width of 10 / 1080 * 2340 ≈ 21.67.
            var height = camera_temp.orthographicSize * 2;
            var width = height / Screen.height * Screen.width;
           
            
            float scale_width =0;
            float scale_height= 0;

            if(isSpriteRendererMode == true)
            {
                var _SpriteRenderer = this.GetComponent<SpriteRenderer>();
                scale_width = width / _SpriteRenderer.sprite.bounds.size.x;
                scale_height = height / _SpriteRenderer.sprite.bounds.size.y;
            }
            else
            {
                
                var backs = this.GetComponentsInChildren<SpriteRenderer>();

                // Starting at -1 makes the first child with a positive size replace the value.
                float fMaxWidth = -1;
                float fMaxHeight = -1;

                foreach(var back in backs)
                {
                    if(back.sprite.bounds.size.x > fMaxWidth)
                    {
                        fMaxWidth = back.sprite.bounds.size.x * back.transform.localScale.x;
                    }
                    if (back.sprite.bounds.size.y > fMaxHeight)
                    {
                        fMaxHeight = back.sprite.bounds.size.y * back.transform.localScale.y;
                    }
                }

                scale_width = width / fMaxWidth;
                scale_height = height / fMaxHeight;
            }

            // Only the smaller factor changes. For example, 1.4 wide and 1.0 high become 1.4 and
            // 1.2, so the width still spans the view and the height still covers it.
            if(scale_width > scale_height)
            {
                scale_height = (scale_width + scale_height) / 2;
            }
            else
            {
                scale_width = (scale_width + scale_height) / 2;
            }

            this.transform.localScale = new Vector3(scale_width,scale_height, 1);
        }
    }


    void Update()
    {
    }
}
