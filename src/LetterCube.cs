/*
 * Renders and animates one letter cube. It maps every face of the mesh to one tile of a 6×6
 * letters atlas, grows the cube from zero scale, and swaps between plain, highlight, bonus and
 * fade materials. Init must run before any material swap, since it caches the shared materials
 * from Game and the renderer's own material that SetPlainMaterial restores. The fade coroutines
 * share fadeVal, so a fade-in resumes from wherever a fade-out left alpha, and starting one stops
 * the other. Letter.Remove starts the fade-out; at its end the callback fires and Disable hides
 * the renderer and moves the object to objectCubesLayer, which Enable reverses.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LetterCube : MonoBehaviour
{
    public delegate void AddCubeToBounds(GameObject cube);

    /// <summary>
    /// Fade-in rate in alpha per second, so 0 to 1 takes 4 s. The debug fade-out also stops at this
    /// alpha.
    /// </summary>
    const float fadeSpeed = 0.25f;
    /// <summary>
    /// Fade-out rate, so 1 to 0 takes 1 s.
    /// </summary>
    const float hideSpeed = 1.0f;
    /// <summary>
    /// Growth rate of localScale, so 0 to 1 takes 0.5 s.
    /// </summary>
    const float scaleSpeed = 2.0f;

    public Texture lettersTexture;

    /// <summary>
    /// Half the diagonal of the bounds measured in Init; a unit cube gives about 0.866.
    /// </summary>
    [HideInInspector]
    public float radius;

    private Bounds originalBounds;
    [HideInInspector]
    public bool hasIntersectedTarget;
    private Vector3 targetPos;
    [HideInInspector]
    public CubeBounds cubeBounds;
    public bool showBounds;
    public Letter letter;

    public bool isHighlighted = false;

    bool isScaling;
    public bool isEnabled = true;

    /// <summary>
    /// Current alpha, shared by all fade coroutines.
    /// </summary>
    float fadeVal = 1.0f;
    /// <summary>
    /// Running fade coroutines, kept so each fade can stop the opposite one.
    /// </summary>
    IEnumerator fadeIn, fadeOut;
    Material fadeMaterial;
    /// <summary>
    /// The renderer's own material instance from Init, restored by SetPlainMaterial after any swap.
    /// </summary>
    Material material;
    Material hltMaterial;
    Material hltMaterial1;

    public string letterChar;

    /// <summary>
    /// True during a fade. Highlight calls then change flags but leave the material alone.
    /// </summary>
    bool isFading;
    bool isBonus;
    /// <summary>
    /// Progress of the bonus flash, running from -1 to 1; see Update.
    /// </summary>
    float highlightFadeColor;

    #region numbers
    static Dictionary<string, int> lc;

    static System.Random random = new System.Random();
    #endregion

    /// <summary>
    /// When letterChar is set, maps it case-insensitively to a tile: letters A–Z to 0–25 and digits
    /// 0–9 to 26–35. An unmatched string keeps index 0, the 'A' tile. Null or empty leaves the UVs
    /// untouched.
    /// </summary>
    public void Start()
    {
		if (letterChar == null || letterChar == string.Empty) {
			return;
		}

        int li = 0;
        switch (letterChar)
        {
            case "A": case "a": li = 0; break;
            case "B": case "b": li = 1; break;
            case "C": case "c": li = 2; break;
            case "D": case "d": li = 3; break;
            case "E": case "e": li = 4; break;
            case "F": case "f": li = 5; break;
            case "G": case "g": li = 6; break;
            case "H": case "h": li = 7; break;
            case "I": case "i": li = 8; break;
            case "J": case "j": li = 9; break;
            case "K": case "k": li = 10; break;
            case "L": case "l": li = 11; break;
            case "M": case "m": li = 12; break;
            case "N": case "n": li = 13; break;
            case "O": case "o": li = 14; break;
            case "P": case "p": li = 15; break;
            case "Q": case "q": li = 16; break;
            case "R": case "r": li = 17; break;
            case "S": case "s": li = 18; break;
            case "T": case "t": li = 19; break;
            case "U": case "u": li = 20; break;
            case "V": case "v": li = 21; break;
            case "W": case "w": li = 22; break;
            case "X": case "x": li = 23; break;
            case "Y": case "y": li = 24; break;
            case "Z": case "z": li = 25; break;
            case "0": li = 26; break;
            case "1": li = 27; break;
            case "2": li = 28; break;
            case "3": li = 29; break;
            case "4": li = 30; break;
            case "5": li = 31; break;
            case "6": li = 32; break;
            case "7": li = 33; break;
            case "8": li = 34; break;
            case "9": li = 35; break;
        }
        InitUVs(li);
    }

    /// <summary>
    /// Digit n maps to tile n + 26, the same tile Start picks for that digit.
    /// </summary>
    public void InitUVsNumber(int numberIndex)
    {
        InitUVs(numberIndex + 26);
    }

    /// <summary>
    /// Prepares a freshly placed cube. It caches the materials, selects the tile, builds bounds
    /// centred on the origin and starts the grow-in from zero scale.
    /// </summary>
    public void Init(int letterIndex, Letter letter)
    {
        fadeMaterial = Game.fadeMaterial;
        hltMaterial = Game.hltMaterial;
        hltMaterial1 = Game.hltMaterial1;

        this.letter = letter;
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material.mainTexture = lettersTexture;
        // Reading mr.material gives this renderer its own instance, which is cached so later swaps
        // can return to it.
        material = mr.material;
        InitUVs(letterIndex);

        originalBounds = new Bounds();
        // Bounds are measured before localScale is set to zero below; in the other order their
        // size would be zero.
        Vector3 min = new Vector3(-mr.bounds.size.x / 2f, -mr.bounds.size.y / 2f, -mr.bounds.size.z / 2f);
        Vector3 max = new Vector3(mr.bounds.size.x / 2f, mr.bounds.size.y / 2f, mr.bounds.size.z / 2f);
        radius = (max - min).magnitude / 2;

        originalBounds.min = min;
        originalBounds.max = max;

        cubeBounds = new CubeBounds(originalBounds);
        hasIntersectedTarget = false;
        UpdateBounds();

        isHighlighted = false;

        transform.localScale = Vector3.zero;
        isScaling = true;
    }

    /// <summary>
    /// Cuts tile letterIndex out of a 6×6 atlas, with column = index % 6 and row = index / 6
    /// (integer division), row 0 at the top. For index 8: column 2, row 1, so u runs from 2/6 to
    /// 3/6 and v from 4/6 to 5/6. All 24 face corners get the same tile, so the mesh must have at
    /// least 24 UVs.
    /// </summary>
    public void InitUVs(int letterIndex)
    {
        // MeshFilter.mesh returns this object's own mesh copy, so other cubes keep their tiles.
        Mesh mesh = transform.GetComponent<MeshFilter>().mesh;
        Vector2[] uv = mesh.uv;

        float uvX = letterIndex % 6;
        float uvY = letterIndex / 6;

        float S = 1f / 6;
        float s = (uvX + 1) * S;
        float f = uvX * S;
        // t and b are the top and bottom v of the tile. Since v grows upward, row 0 spans 5/6 to
        // 1.
        float t = (6 - uvY) * S;
        float b = (5 - uvY) * S;

        uv[0] = new Vector2(s, b);
        uv[1] = new Vector2(f, t);
        uv[2] = new Vector2(s, t);
        uv[3] = new Vector2(f, b);
        uv[4] = new Vector2(s, t);
        uv[5] = new Vector2(f, b);
        uv[6] = new Vector2(f, t);
        uv[7] = new Vector2(s, b);
        uv[8] = new Vector2(s, b);
        uv[9] = new Vector2(f, t);
        uv[10] = new Vector2(s, t);
        uv[11] = new Vector2(f, b);
        uv[12] = new Vector2(f, b);
        uv[13] = new Vector2(s, t);
        uv[14] = new Vector2(s, b);
        uv[15] = new Vector2(f, t);
        uv[16] = new Vector2(f, b);
        uv[17] = new Vector2(s, t);
        uv[18] = new Vector2(s, b);
        uv[19] = new Vector2(f, t);
        uv[20] = new Vector2(f, b);
        uv[21] = new Vector2(s, t);
        uv[22] = new Vector2(s, b);
        uv[23] = new Vector2(f, t);
        mesh.uv = uv;
    }

    public void SetFadeMaterial()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = fadeMaterial;
    }

    public void SetPlainMaterial()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = material;
    }

    public void SetHltMaterial()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = hltMaterial;
    }

    public void SetHltMaterialBonus()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = hltMaterial1;
    }

    /// <summary>
    /// Switches to the fade material, whose alpha the coroutine then lowers from full opacity.
    /// </summary>
    public void FadeOutAndDisable(Letter l, Game.RemoveLetterCallback callback)
    {
        isFading = true;
        SetFadeMaterial();

        // A fade-in still running is stopped, so it cannot raise alpha against this fade.
        if (fadeIn != null)
        {
            StopCoroutine(fadeIn);
        }
        // The handle is kept so FadeInAndEnable can stop this fade.
        StartCoroutine(fadeOut = _FadeOutAndDisable(l, callback));
    }

    public IEnumerator _FadeOutAndDisable(Letter l, Game.RemoveLetterCallback callback)
    {
        // This fade always starts fully opaque and leaves fadeVal at 0 for a later fade-in.
        fadeVal = 1.0f;

        // Each frame lowers alpha by deltaTime. At 0, the callback runs before Disable, and
        // isFading is cleared last.
        while (true)
        {
            float fadeAmt = Time.deltaTime * hideSpeed;
            fadeVal -= fadeAmt;
            if (fadeVal <= 0)
            {
                fadeVal = 0;
                if (callback != null)
                {
                    callback(l);
                }
                Disable();
                isFading = false;
                yield break;
            }
            else
            {
                MeshRenderer mr = GetComponent<MeshRenderer>();
                // Only alpha changes; the material's colour channels are kept.
                Color c = mr.material.color;
                c.a = fadeVal;
                mr.material.color = c;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Variant that starts from the current fadeVal and stops at alpha 0.25 instead of 0. It keeps
    /// the current material, does not set isFading and does not store its coroutine in fadeOut.
    /// </summary>
    public void FadeOutAndDisableDebug(Letter l, Game.RemoveLetterCallback callback)
    {
        if (fadeIn != null)
        {
            StopCoroutine(fadeIn);
        }
        StartCoroutine(_FadeOutAndDisableDebug(l, callback));
    }

    public IEnumerator _FadeOutAndDisableDebug(Letter l, Game.RemoveLetterCallback callback)
    {
        while (true)
        {
            float fadeAmt = Time.deltaTime * hideSpeed;
            fadeVal -= fadeAmt;
            if (fadeVal <= fadeSpeed)
            {
                fadeVal = fadeSpeed;
                if (callback != null)
                {
                    callback(l);
                }
                Disable();
                yield break;
            }
            else
            {
                MeshRenderer mr = GetComponent<MeshRenderer>();
                // Colour is forced to white, so any tint is lost.
                Color c = Color.white;
                c.a = fadeVal;
                mr.material.color = c;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shows the cube again and raises alpha from the current fadeVal; after a full fade-out this
    /// takes 4 s. isFading stays set until the end, so highlighting leaves materials alone
    /// meanwhile. The material in place is kept, and alpha is written to it.
    /// </summary>
    public void FadeInAndEnable()
    {
        Enable();

        isFading = true;

        if (fadeOut != null)
        {
            StopCoroutine(fadeOut);
        }
        StartCoroutine(fadeIn = _FadeInAndEnable());
    }

    public IEnumerator _FadeInAndEnable()
    {
        while (true)
        {
            float fadeAmt = Time.deltaTime * fadeSpeed;
            fadeVal += fadeAmt;
            if (fadeVal >= 1.0f)
            {
                fadeVal = 1.0f;
            }

            MeshRenderer mr = GetComponent<MeshRenderer>();
            Color c = Color.white;
            c.a = fadeVal;
            mr.material.color = c;

            // Exact comparison works because the value was just clamped to exactly 1.
            if (fadeVal == 1.0f)
            {
                isFading = false;
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Slides this cube onto the face of targetCube along localNormal, then calls animComplete with
    /// this object.
    /// </summary>
    public void SetTargetPos(GameObject targetCube, Vector3 localNormal, AddCubeToBounds animComplete)
    {
        StartCoroutine(MoveToTargetPos(targetCube, localNormal, animComplete));
    }

    IEnumerator MoveToTargetPos(GameObject targetCube, Vector3 localNormal, AddCubeToBounds animComplete)
    {
        while (true)
        {
            // Recomputed every frame, so the cube follows a moving target. The offset is one cube
            // width along the normal.
            Vector3 targetPos = targetCube.transform.localPosition + (localNormal * (originalBounds.size.x));
            Vector3 delta = targetPos - transform.localPosition;

            float d = delta.magnitude;
            delta.Normalize();

            // Fixed speed of 1 unit per second.
            float moveDist = Time.deltaTime * 1.0f;
            // Snaps to the target when this frame's step would reach or pass it, so it never
            // overshoots.
            if (moveDist >= d)
            {
                // Finished
                transform.localPosition = targetPos;
                transform.localRotation = targetCube.transform.localRotation;
                animComplete(gameObject);
                break;
            }
            else
            {
                transform.localPosition += delta * moveDist;
                // Closes 10% of the remaining angle per frame, so the turn rate depends on frame
                // rate. The snap on arrival aligns the rotation exactly.
                transform.localRotation = Quaternion.Lerp(transform.localRotation, targetCube.transform.localRotation, 0.1f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Repeat calls do nothing. It cancels any bonus flash; while fading, only the flag changes.
    /// </summary>
    public void Highlight()
    {
        if (isHighlighted)
        {
            return;
        }
        isHighlighted = true;
        if (!isFading)
        {
            SetHltMaterial();
        }
        isBonus = false;
    }

    public void UnHighlight()
    {
        if (!isHighlighted)
        {
            return;
        }
        isHighlighted = false;
        if (!isFading)
        {
            SetPlainMaterial();
        }
    }

    /// <summary>
    /// Starts a bonus flash unless the cube is fading or highlighted. Update tints the bonus
    /// material, starting from -1 with the value clamped to 0 for the first second, which gives
    /// pure red. It then rises to white over the next second; at 0.5 the colour is (1, 0.5, 0.5).
    /// At 1 the plain material returns, about 2 s after the start.
    /// </summary>
    public void HighlightFade()
    {
        if (isFading || isHighlighted)
        {
            return;
        }
        highlightFadeColor = -1;
        isBonus = true;
        SetHltMaterialBonus();
    }


    /// <summary>
    /// Sets the current material's colour to opaque white, which also resets alpha to 1.
    /// </summary>
    public void SetDefaultColor()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material.color = Color.white;
    }

    void Update()
    {
        if (isScaling)
        {
            // Uses the x scale as the current uniform scale. Growth is clamped at 1, which ends
            // scaling.
            float nextScaleVal = transform.localScale.x;
            nextScaleVal = (Time.deltaTime * scaleSpeed) + nextScaleVal;
            if (nextScaleVal > 1)
            {
                nextScaleVal = 1;
                isScaling = false;
            }
            transform.localScale = new Vector3(nextScaleVal, nextScaleVal, nextScaleVal);
        }

        if (isBonus)
        {
            // Any exception during the flash is logged, and the next frame tries again.
            try
            {
                MeshRenderer mr = GetComponent<MeshRenderer>();
                Color matColor = mr.material.color;
                highlightFadeColor += Time.deltaTime;
                if (highlightFadeColor >= 1)
                {
                    highlightFadeColor = 1;
                    isBonus = false;
                    SetPlainMaterial();
                }
                else
                {
                    float hv = highlightFadeColor;
                    if (hv < 0)
                    {
                        hv = 0;
                    }
                    matColor.r = 1f;
                    matColor.g = hv;
                    matColor.b = hv;
                    mr.material.color = matColor;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    /// <summary>
    /// Tests the ray against this cube's collider only, up to distance 10. Returns false when there
    /// is no collider.
    /// </summary>
    public bool RayCast(Ray ray)
    {
        RaycastHit hit;
        Collider c = GetComponent<Collider>();
        if (c != null)
        {
            return c.Raycast(ray, out hit, 10);
        }
        return false;
    }

    public void UpdateBounds()
    {
    }

    /// <summary>
    /// Moves cubeBounds to the current world position and rotation; it stays null until Init runs.
    /// </summary>
    public void TransformOOBB()
    {
        if (cubeBounds != null)
        {
            cubeBounds.TransformOOBB(transform.position, transform.rotation);
        }
    }

    /// <summary>
    /// Multiplying by q on the left applies it in world space after the current rotation.
    /// </summary>
    public void Rotate(Quaternion q)
    {
        transform.rotation = q * transform.rotation;
    }

    /// <summary>
    /// Hides the renderer but leaves the object active, and moves it to objectCubesLayer. isEnabled
    /// makes repeat calls do nothing.
    /// </summary>
    public void Disable()
    {
        if (isEnabled)
        {
            MeshRenderer mr = GetComponent<MeshRenderer>();
            mr.enabled = false;
            isEnabled = false;
            this.gameObject.layer = Game.objectCubesLayer;
        }
    }

    /// <summary>
    /// Also reactivates the GameObject before showing the renderer and moving it to
    /// targetCubesLayer.
    /// </summary>
    public void Enable()
    {
        if (!isEnabled)
        {
            gameObject.SetActive(true);
            MeshRenderer mr = GetComponent<MeshRenderer>();
            mr.enabled = true;
            isEnabled = true;
            this.gameObject.layer = Game.targetCubesLayer;
        }
    }
}
