/*
 * Links one character to at most one group and keeps that link in step with the group's member
 * list. Setting CharactersGroup leaves the old group, joins the new one and raises
 * CharactersGroupChanged; when the group reports the owner removed, the socket clears itself.
 */
using System;

public class CharactersGroupSocket
{
    public CharactersGroupSocket(ICharacter owner)
    {
        if (owner == null)
            throw new ArgumentNullException("owner");

        Owner = owner;
    }

    public event EventHandler<ValueChangingEventArgs<CharactersGroup>> CharactersGroupChanged;

    public ICharacter Owner
    {
        get;
        protected set;
    }

    public bool IsGroupMember
    {
        get { return CharactersGroup != null; }
    }

    private CharactersGroup charactersGroup;
    public CharactersGroup CharactersGroup
    {
        get { return charactersGroup; }
        set
        {
            if (charactersGroup == value)
                return;

            if (charactersGroup != null)
            {
                // Unsubscribing before RemoveMember keeps the Removed event from re-entering this
                // setter while the field still holds the old group.
                charactersGroup.MembersCollectionChanged -= CharactersGroup_MembersCollectionChanged;
                charactersGroup.RemoveMember(Owner);
            }

            charactersGroup = value;

            if (charactersGroup != null)
            {
                // Removing first avoids a double subscription, and subscribing after
                // AddUniqeMember leaves the add's own event unseen.
                charactersGroup.MembersCollectionChanged -= CharactersGroup_MembersCollectionChanged;
                charactersGroup.AddUniqeMember(Owner);
                charactersGroup.MembersCollectionChanged += CharactersGroup_MembersCollectionChanged;
            }

            if (CharactersGroupChanged != null)
                CharactersGroupChanged(this, new ValueChangingEventArgs<CharactersGroup>(charactersGroup));
        }
    }

    private void CharactersGroup_MembersCollectionChanged(object sender, CollectionChangedEventArgs e)
    {
        if (e.CollectionChangeType == CollectionChangeType.Removed)
        {
            if (e.Item == Owner)
            {
                CharactersGroup = null;
            }
        }
    }
}
