/*
 * Word-wraps a TextMesh to a width limit, also in edit mode. LateUpdate rewraps whenever the mesh
 * text differs from the last wrapped result or rowLimit has changed. Wrap rebuilds the text one
 * piece at a time and measures the renderer bounds after each addition. The language setting
 * decides what a piece is: dictionary words for language 1, single characters for language 2, and
 * space-separated words otherwise.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class TextMeshWrap : MonoBehaviour
{
	public TextMeshWrap()
	{
	}

	private void Start()
	{
		this._textMesh = base.GetComponent<TextMesh>();
		this.tmR = this._textMesh.GetComponent<Renderer>();
		this._rowLimit = this.rowLimit;
	}

	private void Update()
	{
	}

	private void Wrap()
	{
		// Existing line breaks are flattened to spaces so that wrapping already-wrapped text does
		// not keep old breaks.
		this._unwrapText = this._textMesh.text.Replace(Environment.NewLine, " ");
		this._text = this._unwrapText;
		this._rowLimit = this.rowLimit;
		// A limit of zero turns wrapping off and leaves the text on one line.
		if (this.rowLimit == 0f)
		{
			this._textMesh.text = this._unwrapText;
			this._text = this._textMesh.text;
		}
		else
		{
			this._textMesh.text = string.Empty;
			this.tmR = this._textMesh.GetComponent<Renderer>();
			string strFitted = string.Empty;
			string[] arrWord = null;
			int curLanguage = OptionSetting.GetCurLanguage();
			if (curLanguage == 1)
			{
				TypogenicText.InitDict();
				arrWord = TypogenicText.GetWordArr(this._text);
				for (int i = 0; i < arrWord.Length; i++)
				{
					this._textMesh.text += arrWord[i];
					// rowLimit is compared with the half-width extent of the whole mesh, so a
					// limit of 2 allows about 4 units of width.
					if (this.tmR.bounds.extents.x > this.rowLimit)
					{
						// On overflow the piece starts a new line after the text that fitted so
						// far.
						this._textMesh.text = strFitted.TrimEnd(new char[0]) + Environment.NewLine + arrWord[i];
					}
					strFitted = this._textMesh.text;
				}
				// Storing the result in _text as well keeps IsDirty false on the next frame.
				this._textMesh.text = (this._text = strFitted);
			}
			else if (curLanguage == 2)
			{
				char[] arrChar = this._text.ToCharArray();
				for (int j = 0; j < arrChar.Length; j++)
				{
					this._textMesh.text += arrChar[j];
					if (this.tmR.bounds.extents.x > this.rowLimit)
					{
						this._textMesh.text = strFitted.TrimEnd(new char[0]) + Environment.NewLine + arrChar[j];
					}
					strFitted = this._textMesh.text;
				}
				this._textMesh.text = (this._text = strFitted);
			}
			else
			{
				arrWord = this._text.Split(new char[]
				{
					' '
				});
				for (int k = 0; k < arrWord.Length; k++)
				{
					this._textMesh.text = this._textMesh.text + arrWord[k] + " ";
					if (this.tmR.bounds.extents.x > this.rowLimit)
					{
						this._textMesh.text = strFitted.TrimEnd(new char[0]) + Environment.NewLine + arrWord[k] + " ";
					}
					strFitted = this._textMesh.text;
				}
				this._textMesh.text = (this._text = strFitted);
			}
		}
	}

	public bool IsDirty
	{
		get
		{
			// Any outside change to the mesh text or to rowLimit makes this true and triggers a
			// rewrap.
			return this._textMesh.text != this._text || this._rowLimit != this.rowLimit;
		}
	}

	private void LateUpdate()
	{
		if (this.IsDirty)
		{
			this.Wrap();
		}
	}

	private TextMesh _textMesh;

	private Renderer tmR;

	public float rowLimit;

	private string _text;

	private string _unwrapText;

	private float _rowLimit;
}
