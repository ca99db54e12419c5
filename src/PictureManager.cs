/*
 * Manages a 192-wide, 256-tall drawing texture and seven picture sets. Start wipes the texture and
 * registers the sets under keys 0 to 6. SetCurrentPictures and the slide methods page through one
 * set and show or hide the prev and next buttons. The gradient methods repaint the eraseColors
 * buffer before a clear. That buffer is shared state: each clear copies it into the texture, so
 * whatever last filled it (transparent, white, two circles, or a copy with a third circle) is what
 * the next clear shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class PictureManager : MonoBehaviour {

    public static PictureManager Instance;
    
    public Texture2D drawTexture;
    public Texture2D[] pictureSet1;
    public Texture2D[] pictureSet2;
    public Texture2D[] pictureSet3;
    public Texture2D[] pictureSet4;
    public Texture2D[] pictureSet5;
    public Texture2D[] pictureSet6;
    public Texture2D[] pictureSet7;
    public int currentPicture;
    public Texture2D[] currentPictureSet;
    
    public GameObject prevButton;                                                                                      
    public GameObject nextButton;                                                                                      

    /// <summary>
    /// Keys 0 to 6 map to pictureSet1 through pictureSet7; any other key passed to
    /// SetCurrentPictures throws KeyNotFoundException.
    /// </summary>
    public Dictionary<int, Texture2D[]> results = new Dictionary<int, Texture2D[]>();
    
    private Color[] eraseColors;

    [Header("Mixing Colors")]
    public Vector2 point1;
    public Vector2 point2;
    public float maxDistance;

    [Header("Third Color")]
    public Vector2 point3;
    public Color thirdColor;

    void Awake()
    {
        Instance = this;
        Color clr = new Color();
        clr.a = 0;
        // 256 * 192 = 49152 entries, one for each pixel of the resized drawTexture; the default
        // fill is fully transparent.
        eraseColors = new Color[256 * 192];
        for (int i = 0; i < eraseColors.Length; i++)
            eraseColors[i] = clr;
    }

	// Use this for initialization
	void Start ()
    {
        ClearMainTexture();

        // Dictionary.Add throws on a duplicate key, so this fill can only run once per instance,
        // which Start guarantees.
        FillResults();
	}

    void Update()
    {
    }
	
    void SetCurrentSprite()
    {
        
    }

    public void PrevSlide()
    {
        if(currentPicture == currentPictureSet.Length - 1)
        {
            
        }
        
        currentPicture--;

        if (currentPicture == 0)
        {
            currentPicture = 0;
            prevButton.SetActive(false);
        }

        if(nextButton.activeSelf == false)
        {
            nextButton.SetActive(true);
        }

        SetCurrentSprite();
    }

    public void NextSlide()
    {
        // The next button is hidden once the last index is reached; with 3 pictures, stepping from
        // 1 to 2 hides it.
        currentPicture++;
        
        if (currentPicture == currentPictureSet.Length - 1)
        {
            currentPicture = currentPictureSet.Length - 1;
            nextButton.SetActive(false);
        }

        if (prevButton.activeSelf == false)
        {
            prevButton.SetActive(true);
        }

        SetCurrentSprite();
    }

    public void SetCurrentPictures(int index)
    {
        ClearMainTexture();

        currentPicture = 0;
        currentPictureSet = results[index];
        // The new set starts at its first picture, so only next can be shown.
        prevButton.SetActive(false);
        nextButton.SetActive(currentPictureSet.Length > 1);
        SetCurrentSprite();
        
    }

    void FillResults()
    {
        results.Add(0, pictureSet1);
        results.Add(1, pictureSet2);
        results.Add(2, pictureSet3);
        results.Add(3, pictureSet4);
        results.Add(4, pictureSet5);
        results.Add(5, pictureSet6);
        results.Add(6, pictureSet7);
    }


    public void ClearMainTexture_White()
    {
        Color clrWite = new Color(1,1,1,1);
        // Replaces the shared buffer, so this and every later ClearMainTexture paint opaque white
        // until the buffer is refilled.
        eraseColors = new Color[256 * 192];
        for (int i = 0; i < eraseColors.Length; i++)
            eraseColors[i] = clrWite;

        ClearMainTexture();

    }

    public void ClearMainTexture()
    {
        drawTexture.Resize(192, 256);
        // The block is laid out row by row, 192 entries per row, which matches the i % 192 and i /
        // 192 mapping used by the gradient methods.
        drawTexture.SetPixels(0, 0, 192, 256, eraseColors);
        drawTexture.Apply();
        
        // SendMessage calls a method named SetCanDraw on the components of PainterGame's
        // GameObject, passing 2.
        PainterGame.Instance.SendMessage("SetCanDraw", 2);
    }

    [ContextMenu("Test")]
    public void Test()
    {
        StartGradient(Color.green, Color.blue);
    }

    public void StartGradient(Color c1, Color c2)
    {
        Gradient gradient = new Gradient();
        GradientColorKey[] colorKey = new GradientColorKey[2];
        // The keys sit at 0.4 and 0.6, so Evaluate(0.5) returns an even mix; for green and blue
        // the RGB result is (0, 0.5, 0.5).
        colorKey[0].time = 0.4f;
        colorKey[0].color = c1;
        colorKey[1].time = 0.6f;
        colorKey[1].color = c2;
        gradient.colorKeys = colorKey;

        // The buffer must be filled before the clear, because the clear is what copies it into the
        // texture.
        InitEraseColors(c1, c2);


        ClearMainTexture();

        PainterGame.Instance.SendMessage("InitGradientGame", gradient.Evaluate(0.5f));
    }

    public void InitEraseColors(Color c1, Color c2)
    {
        Vector2 currentPoint = new Vector2();

        // Squared distances are compared so no square root is needed; with maxDistance 30 the
        // limit is 900.
        float useDistance = maxDistance * maxDistance;

        Color clrWite = new Color(1, 1, 1, 1);

        for (int i = 0; i < eraseColors.Length; i++)
        {
            // Converts the flat index into a pixel position; for example, i = 200 gives x = 8 and
            // y = 1.
            currentPoint.x = i % 192;
            currentPoint.y = i / 192;

            // point1 is tested first, so where the two circles overlap, c1 wins.
            if((point1 - currentPoint).sqrMagnitude <= useDistance)
            {
                eraseColors[i] = c1;
            }
            else if((point2 - currentPoint).sqrMagnitude <= useDistance)
            {
                eraseColors[i] = c2;
            }
            else
            {
                eraseColors[i] = clrWite;
            }


        }
    }

    [ContextMenu("AddThirdColor")]
    public void AddThirdColor(Color clr)
    {
        thirdColor = clr;

        Vector2 currentPoint = new Vector2();

        float useDistance = maxDistance * maxDistance;

        // Starts from the current texture, including any drawing, and stores it as the new erase
        // buffer, so later clears restore this picture.
        eraseColors = drawTexture.GetPixels();

        for (int i = 0; i < eraseColors.Length; i++)
        {
            currentPoint.x = i % 192;
            currentPoint.y = i / 192;
            
            // Only pixels inside the point3 circle change; all other pixels keep what was read
            // from the texture.
            if ((point3 - currentPoint).sqrMagnitude <= useDistance)
            { 
                eraseColors[i] = thirdColor;
            }
        }

        drawTexture.SetPixels(eraseColors);
        drawTexture.Apply();
    }
}
