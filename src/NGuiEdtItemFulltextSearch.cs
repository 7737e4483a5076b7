/*
 * Filters the creative menu's item grid by a case-insensitive substring typed into the attached
 * input. The first input caches every block and item from the grid, and each input then fills the
 * grid with the matching entries and clears the group list's selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGuiEdtItemFulltextSearch : MonoBehaviour
{
    private NGuiInvGridCreativeMenu _grid;
    private NGuiList _groupsList;
    private UIInput _input;
    private List<ItemStack> _blocks;
    
    #region Component System methods

    public Transform invGridCreativeMenu;
    public Transform lstGroups;

	protected void Awake ()
    {
        if (invGridCreativeMenu)
        {
            _grid = invGridCreativeMenu.GetComponent<NGuiInvGridCreativeMenu>();
        }
        if (lstGroups)
        {
            _groupsList = lstGroups.GetComponent<NGuiList>();
        }
        _input = transform.GetComponent<UIInput>();
    }

    #endregion

    protected void OnInput(string input)
    {
        // The list is built once, so later inputs filter the same cached entries.
        if (_blocks == null)
        {
            if (_grid)
            {
                _blocks = new List<ItemStack>();
                _blocks.AddRange(_grid.GetAllBlocks());
                _blocks.AddRange(_grid.GetAllItems());
            }
        }

        // Reads the input's current text rather than the argument. Both sides are lowercased, so
        // "ston" matches "Stone".
        var filter = _input.text.ToLower();
        var updatedBlocks = new List<ItemStack>();
        foreach (var block in _blocks)
        {
            var name = ItemClass.list[block.itemValue.type].GetItemName(block.itemValue).ToLower();
            if (name.Contains(filter))
                updatedBlocks.Add(block);
        }
        if (_grid)
            _grid.SetContent(updatedBlocks.ToArray(), true);
        if (_groupsList)
            _groupsList.UnSelectAll();
    }
}
