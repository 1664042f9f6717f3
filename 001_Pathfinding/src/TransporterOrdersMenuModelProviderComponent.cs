using System;
using UnityEngine;

/// <summary>
/// Orders menu of a spaceport's transporter: caption, the cargo slots, a count per animal type,
/// cancel and background. The cargo is the spaceport's stored characters out of its max storage.
/// </summary>
public class TransporterOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent
{
    /// <summary>
    /// The counted animal types, paired by index with their count models' names.
    /// </summary>
    private static readonly CharacterType[] countedTypes =
    {
        CharacterType.Chicken, CharacterType.Jelozaur, CharacterType.Rabbit, CharacterType.Sheep
    };
    private static readonly SpaceportMenuGUIModelNames[] countModelNames =
    {
        SpaceportMenuGUIModelNames.TransporterCargoChickensCount, SpaceportMenuGUIModelNames.TransporterCargoJelozaursCount,
        SpaceportMenuGUIModelNames.TransporterCargoRabbitsCount, SpaceportMenuGUIModelNames.TransporterCargoSheepsCount
    };

    /// <summary>Spaceport whose transporter this is; set by Initialize.</summary>
    public Spaceport Spaceport { get; protected set; }

    public string MenuCaption { get; set; }

    /// <summary>Format of each animal count; its first argument is the count.</summary>
    public string CharactersCountDisplayFormat { get; set; }

    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    private TransporterCargoBinding CargoBinding { get; set; }

    private TextGUIModel[] CountModels { get; set; }

    protected override void OnStart()
    {
        base.OnStart();
        if (this.Spaceport == null)
        {
            throw new GameException("Got to be initialized before Start");
        }
    }

    /// <summary>
    /// Must be called once, before Start; builds the menu and keeps it in step with the cargo.
    /// </summary>
    public void Initialize(Spaceport spaceport, string menuCaption, string charactersCountDisplayFormat)
    {
        if (this.Spaceport != null)
        {
            throw new GameException("Already initialized");
        }
        if (spaceport == null)
        {
            throw new ArgumentNullException("spaceport");
        }
        if (menuCaption == null)
        {
            throw new ArgumentNullException("menuCaption");
        }
        if (charactersCountDisplayFormat == null)
        {
            throw new ArgumentNullException("charactersCountDisplayFormat");
        }

        this.Spaceport = spaceport;
        this.MenuCaption = menuCaption;
        this.CharactersCountDisplayFormat = charactersCountDisplayFormat;

        this.MainOrdersMenuModel = this.CreateMainOrdersMenuModel();
        this.UpdateCargo();
        this.Spaceport.StoredCharacters.CollectionChanged += this.StoredCharacters_CollectionChanged;
        this.Spaceport.MaxStorage.ValueChanged += this.MaxStorage_ValueChanged;

        // The spaceport owns the provider, so the provider goes when the spaceport is destroyed.
        this.OrdersMenuModelProvider = new OrdersMenuModelProvider(this.Spaceport, this.MainOrdersMenuModel);
    }

    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        var model = new OrdersMenuModel();

        model.Add(new CaptionOrdersMenuItem(this.MenuCaption));

        this.CargoBinding = new TransporterCargoBinding();
        var cargo = new GUIModel();
        cargo.Bindings.Add(this.CargoBinding);
        model.Add(new OrdersMenuModelItem(SpaceportMenuGUIModelNames.TransporterCargo, cargo));

        this.CountModels = new TextGUIModel[countedTypes.Length];
        for (int i = 0; i < countedTypes.Length; i++)
        {
            this.CountModels[i] = new TextGUIModel();
            model.Add(new OrdersMenuModelItem(countModelNames[i], this.CountModels[i]));
        }

        model.Add(new CancelButtonOrdersMenuItem());
        model.Add(new OrdersMenuModelItem(SpaceportMenuGUIModelNames.TransporterCargoBackground, new GUIModel()));

        return model;
    }

    /// <summary>
    /// A stored character fills as many slots as its Space, shown with its type.
    /// </summary>
    private void UpdateCargo()
    {
        var slots = new System.Collections.Generic.List<CharacterType>();
        var counts = new int[countedTypes.Length];
        foreach (ICharacter character in this.Spaceport.StoredCharacters)
        {
            for (int i = 0; i < character.CharacterModel.Space; i++)
            {
                slots.Add(character.CharacterType);
            }

            int typeIndex = Array.IndexOf(countedTypes, character.CharacterType);
            if (typeIndex >= 0)
            {
                counts[typeIndex]++;
            }
        }

        this.CargoBinding.TransporterCargo = new TransporterCargo(Mathf.Max(0, this.Spaceport.MaxStorage.Value), slots.ToArray());
        for (int i = 0; i < counts.Length; i++)
        {
            this.CountModels[i].Text = string.Format(this.CharactersCountDisplayFormat, counts[i]);
        }
    }

    private void StoredCharacters_CollectionChanged(object sender, CollectionChangedEventArgs<ICharacter> args)
    {
        this.UpdateCargo();
    }

    private void MaxStorage_ValueChanged(object sender, ValueChangedEventArgs<int> args)
    {
        this.UpdateCargo();
    }
}
