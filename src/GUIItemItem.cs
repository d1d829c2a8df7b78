/*
 * Base component for one entry of an item dialog: init records the dialog and index, finds an
 * optional "Selection" child and hides it, and setSelected then toggles that child. updateData
 * does nothing here.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIItemItem : MonoBehaviour
{
    protected GUIItemDialog _itemDialog;
    protected GameObject _imageSelection;

    /// <summary>
    /// Stays -1 until init assigns the entry's index.
    /// </summary>
    protected int _index = -1;

    public GUIItemItem()
    {
    }

    public virtual void init( GUIItemDialog itemDialog, int index )
    {
        _itemDialog = itemDialog;
        _index = index;

        Transform transformSelection = transform.Find( "Selection" );
        if( transformSelection != null )
        {
            _imageSelection = transformSelection.gameObject;
        }

        setSelected( false );
    }

    public virtual void updateData( ItemModel item )
    {
    }

    public virtual void setSelected( bool selected )
    {
        if( _imageSelection != null )
        {
            _imageSelection.SetActive( selected );
        }
    }
}
