/*
 * Wraps a TextMesh's text to a width limit, in the editor as well as at run time. LateUpdate calls
 * Wrap whenever the shown text differs from the last wrapped result or rowLimit has changed. Wrap
 * stores its result in _text and the limit in _rowLimit, so IsDirty stays false until either one
 * is changed from outside.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public partial class TextMeshWrap : MonoBehaviour
{
    void Start()
    {
        _textMesh = GetComponent<TextMesh>();
        tmR = _textMesh.GetComponent<Renderer>();
        _rowLimit = rowLimit;

    }

    void Update()
    {        
    }

    void Wrap()
    {
        // Existing line breaks are flattened to spaces, so the text is rewrapped from scratch. A
        // rowLimit of 0 turns wrapping off.
        _unwrapText = _textMesh.text.Replace(Environment.NewLine, " ");
        _text = _unwrapText;
        _rowLimit = rowLimit;
        if (rowLimit == 0)
        {
            _textMesh.text = _unwrapText;
            _text = _textMesh.text;
            return;
        }

        _textMesh.text = string.Empty;
        tmR = _textMesh.GetComponent<Renderer>();
        string sFinal = string.Empty;
        string[] splitedText = null;

        // Language 1 splits the text into words with TypogenicText, language 2 may break between
        // any two characters, and every other language splits on spaces.
        int nCurLang = OptionSetting.GetCurLanguage();
        if (nCurLang == 1)
        {
            TypogenicText.InitDict();
            splitedText = TypogenicText.GetWordArr(_text);
            for (int i = 0; i < splitedText.Length; i++)
            {
                _textMesh.text += splitedText[i];

                // extents.x is half the rendered width, so the text can grow to twice rowLimit in
                // width. When a piece pushes past that, it starts a new line after the text built
                // so far.
                if (tmR.bounds.extents.x > rowLimit)
                {
                    _textMesh.text = sFinal.TrimEnd() + Environment.NewLine + splitedText[i];
                }

                sFinal = _textMesh.text;
            }

            _textMesh.text = _text = sFinal;
        }
        else if (nCurLang == 2)
        {
            char[] charArr = _text.ToCharArray();
            for (int i = 0; i < charArr.Length; i++)
            {
                _textMesh.text += charArr[i];

                if (tmR.bounds.extents.x > rowLimit)
                {
                    _textMesh.text = sFinal.TrimEnd() + Environment.NewLine + charArr[i];
                }

                sFinal = _textMesh.text;
            }

            _textMesh.text = _text = sFinal ;

        }
        else
        {
            splitedText = _text.Split(' ');
            for (int i = 0; i < splitedText.Length; i++)
            {
                _textMesh.text += splitedText[i] + " ";

                if (tmR.bounds.extents.x > rowLimit)
                {
                    _textMesh.text = sFinal.TrimEnd() + Environment.NewLine + splitedText[i] + " ";
                }

                sFinal = _textMesh.text;
            }

            _textMesh.text = _text =  sFinal;
        }
       
    }

    /// <summary>
    /// Becomes true after any outside edit to the TextMesh text or a new rowLimit.
    /// </summary>
    public bool IsDirty
    {
        get 
        {
            if (_textMesh.text != _text)
            {
                return true;
            }

            if (_rowLimit != rowLimit)
            {
                return true;
            }

            return false;
        }
    }

    void LateUpdate()
    {
        if (IsDirty)
        {
            Wrap();
        }
    }
}
