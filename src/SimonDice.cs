using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SimonPiece
{
#if UNITY_EDITOR
    [HideInInspector]
    public string Title = "Piece";
#endif
    public AudioClip clip;
    public Color PressedColor;
    public Color NotPressetColor;
    public Image Piece;
    public COLORS associatedColor;
    public enum COLORS
    { RED = 0, YELLOW = 1, GREEN = 2, BLUE = 3 };
}

public class SimonDice : MonoBehaviour
{
    public delegate void Callback(SimonDice Secuencer);
    public event Callback OnChangeColor;
    public event Callback OnEndSequence;
    public AudioSource source;
    public List<SimonPiece> pieces = new List<SimonPiece>();
    public float Speed = 0.5f;
    void Awake()
    {
        source = GetComponent<AudioSource>();
        foreach (SimonPiece piece in pieces)
        {
            piece.Piece.color = piece.NotPressetColor;
        }
    }
    public void PlaySequence(List<SimonPiece.COLORS> Sequence)
    {
        StopAllCoroutines();
        Dictionary<SimonPiece.COLORS, SimonPiece> SimonPieces = new Dictionary<SimonPiece.COLORS, SimonPiece>();
        foreach (SimonPiece piece in pieces)
        {
            SimonPieces[piece.associatedColor] = piece;
            SimonPieces[piece.associatedColor].Piece.color = piece.NotPressetColor;
        }
        StartCoroutine(SequenceCoroutine(Sequence, SimonPieces));
    }
    IEnumerator SequenceCoroutine(List<SimonPiece.COLORS> Sequence, Dictionary<SimonPiece.COLORS, SimonPiece> SimonPieces)
    {

        yield return new WaitForSeconds(0.5f);
        while (Sequence.Count > 0)
        {
            SimonPiece.COLORS currentColor = Sequence[0];
            SimonPieces[currentColor].Piece.color = SimonPieces[currentColor].NotPressetColor;
            float time = 0;
            source.clip = SimonPieces[currentColor].clip;
            source.volume = 0.3f;
            source.Play();
            while (time < 1f)
            {
                SimonPieces[currentColor].Piece.color = Color.Lerp(SimonPieces[currentColor].NotPressetColor, SimonPieces[currentColor].PressedColor, time);
                time += Time.deltaTime * Speed;
                yield return new WaitForEndOfFrame();
            }
            SimonPieces[currentColor].Piece.color = SimonPieces[currentColor].PressedColor;
            yield return new WaitForSeconds(0.5f);
            time = 0;
            while (time < 1f)
            {
                SimonPieces[currentColor].Piece.color = Color.Lerp(SimonPieces[currentColor].PressedColor, SimonPieces[currentColor].NotPressetColor, time);
                time += Time.deltaTime * Speed;
                yield return new WaitForEndOfFrame();
            }
            SimonPieces[currentColor].Piece.color = SimonPieces[currentColor].NotPressetColor;
            Sequence.RemoveAt(0);
            if (OnChangeColor != null)
            {
                OnChangeColor(this);
            }

        }
        if (OnEndSequence != null)
        {
            OnEndSequence(this);
        }
    }
}
