/*
 * Copies longString into the TextMesh whenever it changes, in edit mode as well as in play. It
 * compares against the last copied value, so the text is only set on a change.
 */
using UnityEngine;
[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class TextArea : MonoBehaviour
{
    public string longString = string.Empty;
    private TextMesh textMesh;
    private string previousLongString = string.Empty;
    private void Awake()
    {
        this.textMesh = this.GetComponent<TextMesh>();
        // This is cleared so that the first Update after Awake copies any non-empty longString.
        this.previousLongString = string.Empty;
    }
    [ContextMenu("Update")]
    private void Update()
    {
        if (!this.longString.Equals(this.previousLongString))
        {
            this.textMesh.text = this.longString;
            this.previousLongString = this.longString;
        }
    }
}
