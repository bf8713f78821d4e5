using System;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so wrapping is visible in the scene view.
/// </summary>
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
		// Existing breaks are turned into spaces so every wrap starts from one line.
		this._unwrapText = this._textMesh.text.Replace(Environment.NewLine, " ");
		this._text = this._unwrapText;
		this._rowLimit = this.rowLimit;
		// A rowLimit of zero means no wrapping.
		if (this.rowLimit == 0f)
		{
			this._textMesh.text = this._unwrapText;
			this._text = this._textMesh.text;
		}
		else
		{
			this._textMesh.text = string.Empty;
			this.tmR = this._textMesh.GetComponent<Renderer>();
			string text = string.Empty;
			string[] array = null;
			int curLanguage = OptionSetting.GetCurLanguage();
			// Language 1 splits by dictionary words, language 2 by single characters, others by
			// spaces.
			if (curLanguage == 1)
			{
				TypogenicText.InitDict();
				array = TypogenicText.GetWordArr(this._text);
				for (int i = 0; i < array.Length; i++)
				{
					this._textMesh.text += array[i];
					// Bounds are measured after each append; on overflow the token moves to a new
					// line after the last text that fit.
					if (this.tmR.bounds.extents.x > this.rowLimit)
					{
						this._textMesh.text = text.TrimEnd(new char[0]) + Environment.NewLine + array[i];
					}
					text = this._textMesh.text;
				}
				this._textMesh.text = (this._text = text);
			}
			else if (curLanguage == 2)
			{
				char[] array2 = this._text.ToCharArray();
				for (int j = 0; j < array2.Length; j++)
				{
					this._textMesh.text += array2[j];
					if (this.tmR.bounds.extents.x > this.rowLimit)
					{
						this._textMesh.text = text.TrimEnd(new char[0]) + Environment.NewLine + array2[j];
					}
					text = this._textMesh.text;
				}
				this._textMesh.text = (this._text = text);
			}
			else
			{
				array = this._text.Split(new char[]
				{
					' '
				});
				for (int k = 0; k < array.Length; k++)
				{
					this._textMesh.text = this._textMesh.text + array[k] + " ";
					if (this.tmR.bounds.extents.x > this.rowLimit)
					{
						this._textMesh.text = text.TrimEnd(new char[0]) + Environment.NewLine + array[k] + " ";
					}
					text = this._textMesh.text;
				}
				this._textMesh.text = (this._text = text);
			}
		}
	}

	public bool IsDirty
	{
		get
		{
			// Dirty when the text was set from outside or rowLimit changed since the last wrap.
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
