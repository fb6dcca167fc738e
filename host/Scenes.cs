// The game's scenes, made in code by the host (no scene files): each builder makes a scene's
// objects, sets their fields as Unity's scene files would, and names the buttons as the game's
// players click them. Art and sounds are blank named placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Thirteen ranks from lowest to highest, used to name the card sprites.
    /// </summary>
    static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    /// <summary>
    /// Card n (1 to 52) gets rank (n-1)/4 and the suit letter at (n-1)%4 in c, d, h, s, so the suit
    /// changes fastest: index 0 is 2c, index 3 is 2s, index 4 is 3c and index 51 is As.
    /// </summary>
    public static readonly Sprite[] Cards = Enumerable.Range(1, 52)
        .Select(n => new Sprite(Ranks[(n - 1) / 4] + "cdhs"[(n - 1) % 4])).ToArray();
    /// <summary>
    /// Sixteen sprites named avatar 0 to avatar 15. The same array goes to every AvatarManager and
    /// to the buttons of the avatar picker.
    /// </summary>
    public static readonly Sprite[] Avatars = Enumerable.Range(0, 16).Select(i => new Sprite("avatar " + i)).ToArray();
    /// <summary>
    /// Ten hand names ordered from High Card to Royal Flush, handed to every seated player.
    /// </summary>
    public static readonly string[] CardCombinationStrings = { "High Card", "One Pair", "Two Pairs", "Three of a Kind",
        "Straight", "Flush", "Full House", "Four of a Kind", "Straight Flush", "Royal Flush" };

    static readonly object registering = new object();

    public static void Register()
    {
        // The lock and the count check make Register fill the build list only once per process,
        // however many hosts call it. The list keeps the order of the Add calls, so GDPR comes
        // first.
        lock (registering)
        {
            if (SceneManager.buildList.Count > 0) return;
            Add(GDPRScene, "GDPR");
            Add(LoginScene, "Login");
            Add(LobbyScene, "Lobby");
            Add(HoldemLobbyScene, "Holdem Lobby");
            Add(AILobbyScene, "AI Lobby");
            Add(HoldemGameScene, "Holdem Game");
            // One entry with two names, AI and AI Game, for the same builder.
            Add(AIGameScene, "AI", "AI Game");
            Add(WheelScene, "Wheel");
            Add(AvatarsScene, "Avatars");
            // The Player prefab is built once, through Prefab, and kept by name for
            // PhotonNetwork.Instantiate to copy.
            PhotonNetwork.prefabs["Player"] = Prefab(PlayerPrefab);
        }
    }

    static void Add(Action build, params string[] names)
    {
        // Stores the builder delegate with its names; nothing is built here.
        SceneManager.buildList.Add(new System.Collections.Generic.KeyValuePair<string[], Action>(names, build));
    }

    // Helpers that make objects as the scene files hold them.
    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Without a parent, the object is made as a root.
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static T Obj<T>(string name, Transform parent = null) where T : Component, new()
    {
        // Returns the new component, not its GameObject.
        return Obj(name, parent).AddComponent<T>();
    }

    static Transform Canvas(string name = "Canvas")
    {
        // Each call makes a new root object carrying a Canvas and returns its transform, so a
        // scene may hold several canvases.
        return Obj<Canvas>(name).transform;
    }

    static GameObject Panel(string name, Transform parent, bool active = false)
    {
        GameObject panel = Obj(name, parent);
        // Panels start inactive unless asked otherwise, so they and everything under them stay off
        // the screen and out of reach of commands until something activates them.
        panel.SetActive(active);
        return panel;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Obj<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Image Picture(string name, Transform parent, string sprite = null)
    {
        Image image = Obj<Image>(name, parent);
        // Without a sprite name the image has no sprite, and the screen prints no <name> for it.
        if (sprite != null) image.sprite = new Sprite(sprite);
        return image;
    }

    static Button Click(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Obj(name, parent);
        // The button gets an Image as its graphic. A null onClick adds no listener; callers pass
        // null for buttons whose script is attached afterwards.
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static AudioClip[] Clips(string name)
    {
        // Two clips per sound, named with 1 and 2 after the given name.
        return new[] { new AudioClip(name + " 1"), new AudioClip(name + " 2") };
    }

    // A prefab: made outside every scene, copied by Instantiate.
    static GameObject Prefab(Func<GameObject> make)
    {
        World world = World.Current;
        World.Current = null;
        // World.Current is put back in finally, so a build that throws still restores the World
        // that was current.
        try { return make(); }
        finally { World.Current = world; }
    }

    static void BankText(Transform canvas)
    {
        GameObject bank = Obj("Bank", canvas);
        bank.AddComponent<Text>();
        bank.AddComponent<BankDisplay>();
    }

    static void GDPRScene()
    {
        Transform canvas = Canvas();
        GDPRConsent consent = Obj<GDPRConsent>("GDPR Consent");
        // The Ads Manager is a prefab rather than a scene object; it is handed to the consent
        // script.
        consent.adsManager = Prefab(() => Obj<AdsManager>("Ads Manager").gameObject);
        consent.gdprMenu = Panel("GDPR Menu", canvas);
        Label("Question", consent.gdprMenu.transform, "May we show you personalised ads?");
        // Personalised passes 0 to SetGdprConsentValue, and Non-personalised passes 1.
        Click("Personalised", consent.gdprMenu.transform, () => consent.SetGdprConsentValue(0));
        Click("Non-personalised", consent.gdprMenu.transform, () => consent.SetGdprConsentValue(1));
    }

    static void LoginScene()
    {
        Transform canvas = Canvas();
        Obj<NetworkManager>("Network Manager");
        Login login = Obj<Login>("Login Manager");
        Transform loginCanvas = Canvas("Login Canvas");
        // The Login Canvas component itself goes to loginMenu. Host's visibility test hides the
        // Username field and the Login button while that Canvas is disabled, and Start, on the
        // other canvas, calls EnableLoginMenu.
        login.loginMenu = loginCanvas.GetComponent<Canvas>();
        login.usernameInput = Obj<InputField>("Username", loginCanvas);
        Click("Login", loginCanvas, login.LoginToMaster);
        Click("Start", canvas, login.EnableLoginMenu);
    }

    static void LobbyScene()
    {
        // LobbyParts makes the canvas, the network and level managers, the lobby message and the
        // bank; this scene then adds to them.
        LobbyParts(out Transform canvas, out NetworkManager network, out LevelManager level);
        Obj<AvatarManager>("Avatar Manager").avatars = Avatars;
        // The avatar picture is found through its Avatar Display tag, not through a field.
        Picture("Avatar Display", canvas).gameObject.tag = "Avatar Display";

        DailyReward daily = Obj<DailyReward>("Daily Reward Manager");
        Click("Daily Reward", canvas, daily.GetDailyReward);
        daily.rewardGO = Panel("Reward Panel", canvas);
        daily.rewardText = Label("Reward Text", daily.rewardGO.transform);
        daily.errorUI = Label("Reward Message", canvas);
        // The reward message starts disabled, so nothing prints for it until it is enabled.
        daily.errorUI.enabled = false;

        IAPManager shop = Obj<IAPManager>("IAP Manager");
        shop.errorUI = Label("Shop Message", canvas);
        // Buy Chips starts with no listener, and the IAPButton added next supplies it. A completed
        // purchase of chips_1000000 adds 1000000 chips.
        Button buy = Click("Buy Chips", canvas, null);
        IAPButton iapButton = buy.gameObject.AddComponent<IAPButton>();
        iapButton.productId = "chips_1000000";
        iapButton.onPurchaseComplete.AddListener(() => shop.AddChips(1000000));
        iapButton.onPurchaseFailed.AddListener(shop.OnPurchaseFailed);
        // A click starts the purchase; the outcome arrives through the onPurchaseComplete or
        // onPurchaseFailed listeners set above.
        buy.onClick.AddListener(iapButton.PurchaseProduct);

        PanelHelp help = Obj<PanelHelp>("Help Manager");
        Click("Help", canvas, help.ShowhidePane);
        help.panelHelp = Panel("Help Panel", canvas);
        Label("Help Text", help.panelHelp.transform, "Texas Hold'em: two cards are yours, five are the table's; the best five-card hand wins the pot.");

        ShowingAds ads = Obj<ShowingAds>("Showing Ads");
        Click("Banner", canvas, ads.RequestBanner);
        Click("Hide Banner", canvas, ads.HideBanner);
        Click("Interstitial", canvas, ads.ShowInterstitial);

        // Holdem and AI go through NetworkManager, while Wheel and Avatars load their scenes by
        // name through LevelManager.
        Click("Holdem", canvas, network.JoinHoldemLobby);
        Click("AI", canvas, network.JoinAILobby);
        Click("Wheel", canvas, () => level.LoadLevel("Wheel"));
        Click("Avatars", canvas, () => level.LoadLevel("Avatars"));
    }

    // What the three lobbies share: network and level managers, the lobby manager and its message, the bank.
    static LobbyManager LobbyParts(out Transform canvas, out NetworkManager network, out LevelManager level)
    {
        canvas = Canvas();
        network = Obj<NetworkManager>("Network Manager");
        // Each lobby scene gets its own Network Manager, Lobby Manager and Level Manager objects.
        // The network and level managers come back through out parameters, and the Lobby Manager
        // is the result.
        LobbyManager lobby = Obj<LobbyManager>("Lobby Manager");
        lobby.errorUI = Label("Lobby Message", canvas);
        level = Obj<LevelManager>("Level Manager");
        BankText(canvas);
        return lobby;
    }

    static void HoldemLobbyScene()
    {
        LobbyManager lobby = LobbyParts(out Transform canvas, out NetworkManager network, out LevelManager level);
        Click("Create Table", canvas, lobby.CreateTable);
        Click("Join Table", canvas, lobby.JoinRandomTable);
        Click("Back", canvas, () => level.LoadLevel("Lobby"));
    }

    static void AILobbyScene()
    {
        LobbyManager lobby = LobbyParts(out Transform canvas, out NetworkManager network, out LevelManager level);
        Click("Play AI", canvas, lobby.JoinAI);
        Click("AI Table", canvas, network.CreateAIRoom);
        Click("Back", canvas, () => level.LoadLevel("Lobby"));
    }

    static void HoldemGameScene()
    {
        GameObject managerObject = Obj("Game Manager"); // made first, so its Update runs before the players'
        // GameManager, TableCards and a PhotonView share one object, so an RPC sent to that view
        // is tried on both scripts.
        GameManager manager = managerObject.AddComponent<GameManager>();
        TableCards tableCards = managerObject.AddComponent<TableCards>();
        managerObject.AddComponent<PhotonView>();
        Table table = MakeTable(false);
        manager.mainCanvas = table.canvas;
        tableCards.card1Image = table.cards[0];
        tableCards.card2Image = table.cards[1];
        tableCards.card3Image = table.cards[2];
        tableCards.card4Image = table.cards[3];
        tableCards.card5Image = table.cards[4];
        // Pot, Deck and Sound Manager each get a PhotonView so that RPCs can reach them. Scene
        // view ids come from the World's counter in the order views are added, so ids match across
        // devices only while every device builds this scene the same way.
        table.pot.AddComponent<Pot>();
        table.pot.AddComponent<PhotonView>();
        GameObject deck = Obj("Deck");
        deck.AddComponent<Deck>();
        deck.AddComponent<PhotonView>();
        table.sound.AddComponent<PhotonView>();

        ChatManager chat = Obj<ChatManager>("Chat Manager");
        Click("Chat", table.canvas, chat.EnableChatPanel);
        // The chat panel starts inactive, so the Message field and the Send button inside it are
        // out of reach until the panel is activated.
        chat.chatPanelGO = Panel("Chat Panel", table.canvas);
        chat.chatInputField = Obj<InputField>("Message", chat.chatPanelGO.transform);
        Click("Send", chat.chatPanelGO.transform, chat.SendMessage);
        Click("Leave", table.canvas, manager.LeaveRoom);
    }

    // The prefab that PhotonNetwork.Instantiate("Player") makes: a seated player of the multiplayer table.
    static GameObject PlayerPrefab()
    {
        GameObject go = Obj("Player");
        // The PhotonView is on the prefab, so Deliver can set the view id and the owner on each
        // copy.
        go.AddComponent<PhotonView>();
        Player player = go.AddComponent<Player>();
        Transform t = go.transform;
        SeatedParts(player, t);
        // The four chip pictures start disabled and print nothing until they are enabled.
        player.chipsDisplayUp = Hidden(Picture("Chips Up", t, "chips"));
        player.chipsDisplayDown = Hidden(Picture("Chips Down", t, "chips"));
        player.chipsDisplayLeft = Hidden(Picture("Chips Left", t, "chips"));
        player.chipsDisplayRight = Hidden(Picture("Chips Right", t, "chips"));
        player.statusBar = Panel("Status Bar", t);
        Picture("Turn", player.statusBar.transform, "status bar");
        // The timer image prints as fill once it is below 1, but only while the status bar panel
        // holding it is active.
        player.timerProgress = Picture("Timer", player.statusBar.transform, "timer");
        player.chatGO = Panel("Chat Bubble", t);
        player.chatUI = Label("Chat Text", player.chatGO.transform);
        return go;
    }

    // What the two tables share: pot, table cards, sounds, buttons, bet slider, seats.
    class Table
    {
        /// <summary>
        /// Holds what MakeTable makes, so each game scene can wire its own scripts to it.
        /// </summary>
        public Transform canvas;
        public GameObject pot, tableCards, sound;
        public Image[] cards;
        public Button fold, check, call, raise;
        public Slider slider;
        public Seat[] seats;
    }

    static Table MakeTable(bool ai)
    {
        var table = new Table { canvas = Canvas("Main Canvas") };
        Transform canvas = table.canvas;
        table.pot = Obj("Pot", canvas);
        // The pot label starts at 0K.
        table.pot.AddComponent<Text>().text = "0K";
        table.tableCards = Obj("Table Cards", canvas);
        // Five table card images, all hidden until enabled.
        table.cards = Enumerable.Range(1, 5).Select(i => Hidden(Picture("Table Card " + i, table.tableCards.transform))).ToArray();
        // A root object outside the canvas. The screen shows it only while its AudioSource reports
        // a playing clip.
        table.sound = Obj("Sound Manager");
        table.sound.AddComponent<AudioSource>();
        SoundManager sounds = table.sound.AddComponent<SoundManager>();
        // The AI flag tells each shared script which table it is on.
        sounds.AI = ai;
        sounds.dealCards = Clips("deal cards");
        sounds.dropCard = Clips("card drop");
        sounds.check = Clips("check");
        sounds.bet = Clips("bet");
        sounds.collectChips = Clips("collect chips");
        Obj<PlayerCounter>("Player Counter").AI = ai;
        Obj<AvatarManager>("Avatar Manager").avatars = Avatars;

        table.slider = Obj<Slider>("Bet Slider", canvas);
        // Besides being passed to the Raise script and the Bet Value display, the slider is tagged
        // Bet Slider.
        table.slider.gameObject.tag = "Bet Slider";
        Obj<Text>("Bet Value", canvas).gameObject.AddComponent<DisplaySliderValue>().slider = table.slider;
        table.fold = Click("Fold", canvas, null);
        // Each action button is made with no listener and then gets its script's method once the
        // script is attached.
        table.fold.onClick.AddListener(Acting<FoldButton>(table.fold, ai).Fold);
        table.check = Click("Check", canvas, null);
        table.check.onClick.AddListener(Acting<CheckButton>(table.check, ai).Check);
        table.call = Click("Call", canvas, null);
        table.call.onClick.AddListener(Acting<CallButton>(table.call, ai).Call);
        table.raise = Click("Raise", canvas, null);
        RaiseButton raise = Acting<RaiseButton>(table.raise, ai);
        raise.raiseSlider = table.slider;
        table.raise.onClick.AddListener(raise.Raise);

        // Eight seats with ids 1 to 8 at x = 100, 200 … 800. Host matches a player to the seat at
        // its x position.
        table.seats = Enumerable.Range(1, 8).Select(i =>
        {
            Button button = Click("Seat " + i, canvas, null);
            Seat seat = button.gameObject.AddComponent<Seat>();
            seat.AI = ai;
            seat.id = i;
            seat.transform.position = new Vector3(100 * i, 0, 0);
            // Only the multiplayer table wires seat clicks to SpawnToSeat; on the AI table the
            // seats are buttons with no listener.
            if (!ai) button.onClick.AddListener(seat.SpawnToSeat);
            return seat;
        }).ToArray();

        CardCombinationUI combination = Obj<CardCombinationUI>("Card Combination", canvas);
        combination.image = combination.gameObject.AddComponent<Image>();
        // The winner banner has an image and a text.
        combination.image.sprite = new Sprite("winner banner");
        combination.ui = Label("Winner Text", combination.transform);
        return table;
    }

    // The Fold, Check, Call or Raise script on its button, set for the AI table or not.
    static T Acting<T>(Button button, bool ai) where T : Component, new()
    {
        // dynamic sets the AI member by name at run time, since the four button scripts share no
        // type that declares it. A script without a public AI member would throw a
        // RuntimeBinderException when the scene is built.
        T acting = button.gameObject.AddComponent<T>();
        ((dynamic)acting).AI = ai;
        return acting;
    }

    static Image Hidden(Image image)
    {
        // A disabled image prints nothing, neither its sprite nor its fill.
        image.enabled = false;
        return image;
    }

    static void AIGameScene()
    {
        GameManagerAI manager = Obj<GameManagerAI>("Game Manager"); // made first, so its Update runs before the players'
        Table table = MakeTable(true);
        manager.mainCanvas = table.canvas;
        // Unlike on the multiplayer table, the pot script goes on the pot object and is also
        // handed to the manager, and the table cards script sits on the Table Cards object.
        manager.MoneyPot = table.pot.AddComponent<PotAI>();
        TableCardsAI tableCards = table.tableCards.AddComponent<TableCardsAI>();
        tableCards.card1Image = table.cards[0];
        tableCards.card2Image = table.cards[1];
        tableCards.card3Image = table.cards[2];
        tableCards.card4Image = table.cards[3];
        tableCards.card5Image = table.cards[4];
        // Deck and Reward Player are plain roots; no object in this scene gets a PhotonView.
        Obj<DeckAI>("Deck");
        Obj<RewardPlayer>("Reward Player");
        Click("Leave", table.canvas, manager.LeaveRoom);

        // Seat 1 is the local player, given no name. Seats 2 to 4 are opponents with fixed names
        // and genders.
        PlayerAtTable(table, 1, null, PlayerGender.Male);
        PlayerAtTable(table, 2, "Sofia", PlayerGender.Female);
        PlayerAtTable(table, 3, "Marco", PlayerGender.Male);
        PlayerAtTable(table, 4, "Emma", PlayerGender.Female);
    }

    // What Player and PlayerAI show alike (same field names on both classes).
    static void SeatedParts(dynamic player, Transform t)
    {
        // dynamic lets one helper fill fields of the same names on Player and PlayerAI; a missing
        // field would throw only at run time.
        player.cards = Cards;
        player.cardCombinationStrings = CardCombinationStrings;
        player.avatarImage = Picture("Avatar", t);
        player.usernameUI = Label("Name", t);
        player.bankUI = Label("Bank", t);
        player.betUI = Label("Bet", t);
        player.rightCard = Hidden(Picture("Right Card", t));
        // Both hole cards start hidden.
        player.leftCard = Hidden(Picture("Left Card", t));
    }

    // A PlayerAI at its seat: the local one (no name given) plays through the scene's buttons.
    static void PlayerAtTable(Table table, int seat, string username, PlayerGender gender)
    {
        PlayerAI player = Obj<PlayerAI>("Player " + seat, table.canvas);
        Transform t = player.transform;
        player.seatId = seat;
        player.isLocal = username == null;
        // The username is set only when one is given, so the local player keeps its default.
        if (username != null) player.username = username;
        player.gender = gender;
        SeatedParts(player, t);
        player.currentChipsDisplay = Hidden(Picture("Chips", t, "chips"));
        // Here the status bar is a plain active object, unlike the inactive panel on the Player
        // prefab.
        player.statusBar = Obj("Status Bar", t);
        Picture("Turn", player.statusBar.transform, "status bar");
        // Only the local player gets the table's slider and action buttons.
        if (player.isLocal)
        {
            player.betSlider = table.slider;
            player.foldButton = table.fold;
            player.checkButton = table.check;
            player.callButton = table.call;
            player.raiseButton = table.raise;
        }
    }

    static void WheelScene()
    {
        Transform canvas = Canvas();
        Wheel wheel = Obj<Wheel>("Wheel Manager");
        wheel.wheel = Picture("Wheel", canvas, "wheel").gameObject;
        wheel.pointer = Picture("Pointer", canvas, "pointer").gameObject;
        wheel.rewardGO = Panel("Reward Panel", canvas);
        wheel.rewardText = Label("Reward Text", wheel.rewardGO.transform);
        // The wheel's reward is set to 20000.
        wheel.reward = 20000;
    }

    static void AvatarsScene()
    {
        Transform canvas = Canvas();
        AvatarManager manager = Obj<AvatarManager>("Avatar Manager");
        manager.avatars = Avatars;
        for (int i = 0; i < Avatars.Length; i++)
        {
            // The loop variable is copied because all closures over a C# for-loop variable share
            // it; without the copy, every button would select index 16.
            int index = i;
            // Each button's image shows its avatar, so the screen prints <avatar i> beside Avatar
            // i.
            Click("Avatar " + i, canvas, () => manager.SelectAvatar(index)).GetComponent<Image>().sprite = Avatars[i];
        }
    }
}
