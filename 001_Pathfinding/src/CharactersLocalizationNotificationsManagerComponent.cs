/*
 * Shows localize notifications over characters while a configured control is hovered. Hovering a
 * control makes its bound entry the current value, and un-hovering sets that value to null. Each
 * change of the value clears the current character set and refills it with the enabled characters
 * that match the entry's targets predicate. Adding a character subscribes to its Destroyed event
 * and shows a notification for it; removing one unsubscribes and releases that notification,
 * keeping the set and the notification dictionary in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharactersLocalizationNotificationsManagerComponent : MonoBehaviour
{
    [Serializable]
    public class CharactersLocalizationData
    {
        public ControlComponent control;
        public CharacterPredicate targets;
    }

    public CharactersLocalizationData[] charactersLocalizationData;

    /// <summary>
    /// Resolves the sender of a hover event back to its entry, and so to its targets predicate.
    /// </summary>
    private Dictionary<IControl, CharactersLocalizationData> BindingLocalizationDict { get; set; }

    private IValueObject<CharactersLocalizationData> CurrentCharactersLocalizationData { get; set; }
    private ConsciousCollection<ICharacter> CurrentCharacters { get; set; }
    private Dictionary<ICharacter, ShowHideNotificationObject> CharactersNotifications { get; set; }

    // Use this for initialization
    void Start()
    {
        this.CurrentCharacters = new ConsciousCollection<ICharacter>();
        this.CurrentCharacters.CollectionChanged += CurrentCharacters_CollectionChanged;
        this.CharactersNotifications = new Dictionary<ICharacter, ShowHideNotificationObject>();

        this.CurrentCharactersLocalizationData = new ValueObject<CharactersLocalizationData>(null, false);
        this.CurrentCharactersLocalizationData.ValueChanged += CurrentCharactersLocalizationData_ValueChanged;

        this.BindingLocalizationDict = new Dictionary<IControl, CharactersLocalizationData>();
        foreach (var localizationData in this.charactersLocalizationData)
        {
            // A control that is not an IControl becomes null here, so the subscription on the next
            // line throws; listing the same control twice makes Dictionary.Add throw.
            var control = localizationData.control as IControl;
            control.OnIsHoveredChanged += Control_OnIsHoveredChanged;
            this.BindingLocalizationDict.Add(control, localizationData);
        }
    }

    private void Control_OnIsHoveredChanged(object sender, OnIsHoveredChangedControlEventArgs e)
    {
        // Any un-hover clears the current entry, whichever control sent it.
        if (e.IsHovered == false)
        {
            this.CurrentCharactersLocalizationData.Value = null;
            return;
        }

        IControl tmp_control = sender as IControl;

        CharactersLocalizationNotificationsManagerComponent.CharactersLocalizationData tmp_data;
        // A sender that was never bound also clears the current entry.
        if (this.BindingLocalizationDict.TryGetValue(tmp_control, out tmp_data))
        {
            this.CurrentCharactersLocalizationData.Value = tmp_data;
        }
        else
        {
            this.CurrentCharactersLocalizationData.Value = null;
        }
    }


    private void CurrentCharacters_CollectionChanged(object sender, CollectionChangedEventArgs<ICharacter> e)
    {
        switch (e.CollectionChangeType)
        {
            case CollectionChangeType.Added:
                {
                    e.Item.Destroyed += Character_Destroyed;

                    var character = new Vector3Character(e.Item, true);
                    var notification = GameRoot.Instance.NotificationCenter.GetLocalizeNotification(character);
                    notification.Show();

                    // Dictionary.Add throws if this character already has a notification.
                    this.CharactersNotifications.Add(e.Item, notification);
                }
                break;
            case CollectionChangeType.Removed:
                {
                    e.Item.Destroyed -= Character_Destroyed;

                    // The indexer throws if the removed character has no notification entry.
                    this.CharactersNotifications[e.Item].Release();
                    this.CharactersNotifications.Remove(e.Item);
                }
                break;
        }

    }

    /// <summary>
    /// Removing the destroyed character through the collection raises Removed, which releases its
    /// notification.
    /// </summary>
    private void Character_Destroyed(object sender, EventArgs e)
    {
        this.CurrentCharacters.Remove(sender as ICharacter);
    }

    private void CurrentCharactersLocalizationData_ValueChanged(object sender, ValueChangedEventArgs<CharactersLocalizationData> e)
    {

        this.UpdateLocalizationIndicators();
    }

    private void UpdateLocalizationIndicators()
    {
        // The set is rebuilt from scratch on every change: old characters are dropped first, then
        // matches are queried again; a null entry leaves the set empty.
        this.CurrentCharacters.Clear();

        // All enabled characters present in the island that match the targets
        if (this.CurrentCharactersLocalizationData.Value != null)
        {
            List<ICharacter> collection = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => { return x.Enabled && this.CurrentCharactersLocalizationData.Value.targets.Result(x); });
            this.CurrentCharacters.AddRange(collection);
        }
    }
}
