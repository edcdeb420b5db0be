/*
 * Fills the lists of candidate objects that an action can take as input, drawing on the inventory,
 * room object and character list boxes on the form, and rebuilds the character list box for the
 * player's current room. The rebuilt character list box then feeds the visible object and
 * character cases of the input gathering.
 */
using AxWMPLib;
using Rags.Properties;
using RagsLib;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services.Description;
using System.Windows.Forms;
using WMPLib;
using RagsLib.Objects;
using Action = RagsLib.Action;

namespace Rags
{
    public partial class frmMain : Form
    {
        #region Character and Game Control

        /// <summary>
        /// Appends to lstObjs without clearing it, so any items already in the list stay ahead of
        /// the new ones. Any input type without a case leaves the list unchanged.
        /// </summary>
        void GetActionInputs(Action.ActionInputType ait, ref List<object> lstObjs)
        {

            switch (ait)
            {
                // The hard cast throws if the inventory list box holds anything other than a
                // GameObject.
                case Action.ActionInputType.Inventory:
                    for (int i = 0; i < this.lbInventory.Items.Count; i++)
                        lstObjs.Add((GameObject)this.lbInventory.Items[i]);
                    break;
                // From the character list box, only GameObjects are taken here, so characters are
                // skipped.
                case Action.ActionInputType.VisibleObject:
                    for (int i = 0; i < this.lbInventory.Items.Count; i++)
                        lstObjs.Add((GameObject)this.lbInventory.Items[i]);
                    for (int i = 0; i < this.lbRoomObjects.Items.Count; i++)
                        lstObjs.Add((GameObject)this.lbRoomObjects.Items[i]);
                    for (int i = 0; i < this.lbCharacters.Items.Count; i++)
                        if (this.lbCharacters.Items[i] as GameObject != null)
                            lstObjs.Add(this.lbCharacters.Items[i] as GameObject);
                    break;
                // Only Characters are taken, so objects carried by characters are left out.
                case Action.ActionInputType.VisibleCharacter:
                    for (int i = 0; i < this.lbCharacters.Items.Count; i++)
                        if (this.lbCharacters.Items[i] as Character != null)
                            lstObjs.Add(this.lbCharacters.Items[i] as Character);
                    break;
                // Unlike VisibleObject, this also keeps the Characters from the character list
                // box, so every entry of either type is added.
                case Action.ActionInputType.VisibleObjectInventory:
                    for (int i = 0; i < this.lbInventory.Items.Count; i++)
                        lstObjs.Add((GameObject)this.lbInventory.Items[i]);
                    for (int i = 0; i < this.lbRoomObjects.Items.Count; i++)
                        lstObjs.Add((GameObject)this.lbRoomObjects.Items[i]);
                    for (int i = 0; i < this.lbCharacters.Items.Count; i++)
                        if (this.lbCharacters.Items[i] as GameObject != null)
                            lstObjs.Add(this.lbCharacters.Items[i] as GameObject);
                        else if (this.lbCharacters.Items[i] as Character != null)
                            lstObjs.Add(this.lbCharacters.Items[i] as Character);
                    break;
            }

        }

        /// <summary>
        /// Does nothing until a game is loaded.
        /// </summary>
        void RefreshCharacterListSilently()
        {
            if (loadedGame != null)
            {
                // The selection is held by reference and matched with == against the new entries,
                // so it is restored only when the same instance is listed again.
                object selected = null;
                if (this.lbCharacters.SelectedItem != null)
                    selected = this.lbCharacters.SelectedItem;
                this.lbCharacters.Items.Clear();

                foreach (Character c in loadedGame.CharacterList)
                {
                    // Rooms are matched as strings, comparing the character's CurrentRoom with the
                    // player's room UniqueID turned to text.
                    if (c.CurrentRoom == loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
                    {
                        this.lbCharacters.Items.Add(c);
                        if (selected == c)
                        {
                            this.lbCharacters.SelectedItem = c;
                        }

                        // A character's carried items are listed only when its inventory can be
                        // interacted with, and then only the visible ones whose locationname
                        // equals its Charname.
                        if (c.bAllowInventoryInteraction)
                        {
                            foreach (GameObject g in loadedGame.ObjectList)
                            {

                                if ((g.locationtype == GameObject.LocationType.InCharacter) && (g.locationname == c.Charname) && (g.bVisible))
                                {
                                    // Inserting at index 0 puts important items at the front in
                                    // reverse order of discovery.
                                    if (g.bImportant)
                                        this.lbCharacters.Items.Insert(0, g);
                                    else
                                        this.lbCharacters.Items.Add(g);

                                    if (selected == g)
                                        this.lbCharacters.SelectedItem = g;
                                }
                            }
                        }
                    }
                }

                // This pass moves each important item to the top, after those moved before it,
                // keeping their order. Moving drops the selection, so it is restored after.
                int moved = 0;
                // Removing at i and inserting at moved, which is at most i, shifts the skipped
                // items right by one, so the next index is still an unseen item. For example, [C1,
                // g1, gImp, C2] becomes [gImp, C1, g1, C2] with moved at 1.
                for (int i = 0; i < this.lbCharacters.Items.Count; i++)
                {
                    if (this.lbCharacters.Items[i] as GameObject != null)
                    {
                        if (((GameObject)this.lbCharacters.Items[i]).bImportant)
                        {
                            GameObject o = this.lbCharacters.Items[i] as GameObject;
                            this.lbCharacters.Items.Remove(o);
                            this.lbCharacters.Items.Insert(moved++, o);
                        }
                    }
                }
                // The Contains check skips restoring when the old selection is no longer in this
                // room's list.
                if (selected != null && this.lbCharacters.Items.Contains(selected))
                    this.lbCharacters.SelectedItem = selected;
            }
        }

        #endregion
    }
}
