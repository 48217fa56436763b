/*
 * Drives the main bottom-bar interface of the factory game: it switches between the machine, loan,
 * global inventory and objective panels, locks and unlocks build buttons as research completes,
 * shows how many of each entity is held in storage, and handles Escape and clicks on empty world
 * space. Start first finds the panels nested under SubButtonsPanel and the "imgLock" child under
 * each gated button, then locks all of them. Update then polls EntityDB, ResearchDB and
 * GameDataManager every frame to unlock buttons and refresh the counters. The toggle methods,
 * wired to UI buttons, all go through DeactivateAll, so at most one panel and one pressed button
 * sprite are shown at a time.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene singleton reached through instance; it must sit on an object that has SubButtonsPanel as a
/// direct child, because Start looks it up by relative path.
/// </summary>
public class MainControlsManager : MonoBehaviour
{
    #region "Variables"

    //this singleton
    public static MainControlsManager instance;

    /// <summary>
    /// The three machine panels are assigned in the inspector; each toggle shows one of them
    /// together with SubButtonsPanel and hides the rest.
    /// </summary>
    public GameObject MachinesPanel1;
    public GameObject MachinesPanel2;
    public GameObject MachinesPanel3;
    /// <summary>
    /// Not serialized; Start finds these by path, and LoansPanel and GlobalInventoryPanel are
    /// children of SubButtonsPanel, so hiding SubButtonsPanel also hides them.
    /// </summary>
    GameObject LoansPanel;
    GameObject SubButtonsPanel;
    GameObject GlobalInventoryPanel;
    /// <summary>
    /// Unlike the loan and global inventory panels, this one is assigned in the inspector, but
    /// DeactivateAll still hides it along with the others.
    /// </summary>
    public GameObject ObjectivePanel;

    //Buttons
    public Button ConveyorButton;
    /// <summary>
    /// Each of these buttons shows pressedSprite while its panel is open and is set back to
    /// NormalSprite by DeactivateAll.
    /// </summary>
    public Button MachineButton1;
    public Button MachineButton2;
    public Button MachineButton3;
    /// <summary>
    /// LoanButton and GlobalInventoryButton start locked in Start and become usable only once the
    /// matching research is done.
    /// </summary>
    public Button LoanButton;
    public Button GlobalInventoryButton;
    public Button ObjectiveButton;

    //Sprites when the buttons are pressed
    public Sprite pressedSprite;
    public Sprite NormalSprite;

    //Secondary Buttons
    public Button btnTeleporterReciever, btnTeleporterTrans1, btnTeleporterTrans2, btnTeleporterTrans3, btnCleanRoom, btnChemicalProcessor, btnRecycleMachine, btnTerminator, btnStorage, btnMedStorage, btnHugeStorage, btnSelectionStorage, btnGlobalInvIn, btnGlobalInvOut;

    /// <summary>
    /// Each of these is the "imgLock" child of the matching secondary button, cached in Start and
    /// hidden by Update once that entity is no longer research-locked.
    /// </summary>
    GameObject imgCleanroomLock, imgChemicalProcessorLock, imgRecycleLock, imgTerminatorLock, imgStorageLock, imgMedStorageLock, imgHugeStorageLock, imgSelectorStorageLock, imgTeleRecieverLock, imgTeleTrans1Lock, imgTeleTrans2Lock, imgTeleTrans3Lock, imgGI_InLock, imgGI_OutLock;

    //Inventory object quantity holders
    public Text txtHandlerQuantity, txtConveyorQuantity, txtSmelterQuantity, txtIntermediateQuantity, txtMakerQuantity, txtImporterQuantity, txtExporterQuantity, txtResearchLabQuantity, txtCleanroomQuantity, txtChemicalProcessorQuantity, txtRecycleMachineQuantity, txtTerminatorQuantity, txtStorage1Quantity, txtStorage2Quantity, txtStorage3Quantity, txtSelectorStorageQuantity, txtTeleporterRecieverQuantity, txtTeleporterTrans1Quantity, txtTeleporterTrans2Quantity, txtTeleporterTrans3Quantity, txtGI_InQuantity, txtGI_OutQuantity;

    /// <summary>
    /// Cached in Start from the "imgLock" children of LoanButton and GlobalInventoryButton.
    /// </summary>
    GameObject imgLoanLock;
    GameObject imgGlobalInventoryLock;

    //THe available slots in global inventory
    public Transform[] GlobalInventorySlots;

    #endregion

    #region "Mono Functions"

    //starndard awake function for singleton
    void Awake()
    {
        // Only the first instance to wake is stored; a later copy leaves instance pointing at the
        // first. Awake runs before any Start, so other scripts can use instance from their own
        // Start.
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        // The paths are relative to this object's transform; if a child is missing, Find returns
        // null and reading gameObject throws, which stops the rest of Start.
        SubButtonsPanel = transform.Find("SubButtonsPanel").gameObject;
        LoansPanel = transform.Find("SubButtonsPanel/LoansPanel").gameObject;
        GlobalInventoryPanel = transform.Find("SubButtonsPanel/GlobalInventoryPanel").gameObject;

        // Must come after the three lookups above, because DeactivateAll calls SetActive on
        // LoansPanel and GlobalInventoryPanel.
        DeactivateAll();

        //Lock machine buttons
        //Teleporter Reciever
        btnTeleporterReciever.interactable = false;
        // Every gated button begins locked; if the entity is already unlocked, Update opens it
        // again on the first frame, so a loaded game does not stay locked.
        imgTeleRecieverLock = btnTeleporterReciever.transform.Find("imgLock").gameObject;
        imgTeleRecieverLock.SetActive(true);

        //Teleporter Transmitter1
        btnTeleporterTrans1.interactable = false;
        imgTeleTrans1Lock = btnTeleporterTrans1.transform.Find("imgLock").gameObject;
        imgTeleTrans1Lock.SetActive(true);

        //Teleporter Transmitter2
        btnTeleporterTrans2.interactable = false;
        imgTeleTrans2Lock = btnTeleporterTrans2.transform.Find("imgLock").gameObject;
        imgTeleTrans2Lock.SetActive(true);

        //Teleporter Transmitter3
        btnTeleporterTrans3.interactable = false;
        imgTeleTrans3Lock = btnTeleporterTrans3.transform.Find("imgLock").gameObject;
        imgTeleTrans3Lock.SetActive(true);

        // Same pattern for each machine: disable the button, cache its lock image and show it.
        // Update depends on these cached images, so a button without an "imgLock" child breaks
        // both Start and Update.
        btnCleanRoom.interactable = false;
        //point to locker image
        imgCleanroomLock = btnCleanRoom.transform.Find("imgLock").gameObject;
        imgCleanroomLock.SetActive(true);

        btnChemicalProcessor.interactable = false;
        imgChemicalProcessorLock = btnChemicalProcessor.transform.Find("imgLock").gameObject;
        imgChemicalProcessorLock.SetActive(true);

        btnRecycleMachine.interactable = false;
        imgRecycleLock = btnRecycleMachine.transform.Find("imgLock").gameObject;
        imgRecycleLock.SetActive(true);

        btnTerminator.interactable = false;
        imgTerminatorLock = btnTerminator.transform.Find("imgLock").gameObject;
        imgTerminatorLock.SetActive(true);

        btnStorage.interactable = false;
        imgStorageLock = btnStorage.transform.Find("imgLock").gameObject;
        imgStorageLock.SetActive(true);

        btnMedStorage.interactable = false;
        imgMedStorageLock = btnMedStorage.transform.Find("imgLock").gameObject;
        imgMedStorageLock.SetActive(true);

        btnHugeStorage.interactable = false;
        imgHugeStorageLock = btnHugeStorage.transform.Find("imgLock").gameObject;
        imgHugeStorageLock.SetActive(true);

        btnSelectionStorage.interactable = false;
        imgSelectorStorageLock = btnSelectionStorage.transform.Find("imgLock").gameObject;
        imgSelectorStorageLock.SetActive(true);

        btnGlobalInvIn.interactable = false;
        imgGI_InLock = btnGlobalInvIn.transform.Find("imgLock").gameObject;
        imgGI_InLock.SetActive(true);

        btnGlobalInvOut.interactable = false;
        imgGI_OutLock = btnGlobalInvOut.transform.Find("imgLock").gameObject;
        imgGI_OutLock.SetActive(true);


        //Lock Primary buttons
        LoanButton.interactable = false;
        // The primary Loan and Global Inventory buttons use the same lock pattern, but Update
        // unlocks them from ResearchDB instead of from the Machinery component.
        imgLoanLock = LoanButton.transform.Find("imgLock").gameObject;
        imgLoanLock.SetActive(true);

        GlobalInventoryButton.interactable = false;
        imgGlobalInventoryLock = GlobalInventoryButton.transform.Find("imgLock").gameObject;
        imgGlobalInventoryLock.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

        // GetKeyUp fires once on release, so holding Escape does not toggle the menu on every
        // frame.
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            //ESC is ignored while the overlay panel is open
            if (!OverlayPanelManager.instance.gameObject.activeSelf)
            {
                // Escape acts as a toggle: it opens the main menu when the menu is hidden and
                // resumes when the menu is shown.
                if (!MainMenuManager.instance.gameObject.activeSelf)
                {
                    //Toogle Main menu
                    MainMenuManager.instance.btnMainMenuPressed();

                    // The click sound plays for both branches, so it is heard whether the menu
                    // opens or closes.
                    UIAudioManager.instance.PlayClick();
                    //Remove any set selecteed gameobjects preventing spaceebar click if the buttons are clicked
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

                }
                else
                {//Deselect ESC button and disable main menu
                    // Resuming goes through btnMainResumePressed, so Escape has the same effect as
                    // the on-screen resume button.
                    MainMenuManager.instance.btnMainResumePressed();

                    UIAudioManager.instance.PlayClick();
                    //Remove any set selecteed gameobjects preventing spaceebar click if the buttons are clicked
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }
        //Close machine UI by clicking elsewhere on the scrren
        if (Input.GetMouseButtonDown(0))
        {
            //If the cursor is over a UI object dont do anything
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                //Check if clicked object is a placed Machine
                Collider2D hitColl = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, float.MaxValue, LayerMask.GetMask("PlacedEntity")).collider;


                // A null collider means the point under the cursor has no collider on the
                // "PlacedEntity" layer; the zero direction turns the raycast into a point test at
                // the cursor's world position. Clicking a placed machine leaves the entity panel
                // open.
                if (hitColl == null)
                {
                    // The null check lets this run even when the entity UI manager is not in the
                    // scene.
                    if (EntityUIManager.instance != null)
                    {
                        EntityUIManager.instance.CLosePanel();
                    }
                }
            }
        }

        //unlock buttons when researched
        //Storage
        if (!EntityDB.instance.getEntityByID("Storage1").GetComponent<Machinery>().IsLockedByResearch())
        {
            // Each entity is looked up by its string ID every frame. Unlocking works only one way:
            // this code sets interactable to true and hides the lock but never sets them back, so
            // an entity that becomes locked again stays usable until the scene reloads.
            btnStorage.interactable = true;
            imgStorageLock.SetActive(false);
        }
        if (!EntityDB.instance.getEntityByID("Storage2").GetComponent<Machinery>().IsLockedByResearch())
        {
            // The storage, machine and teleporter checks that follow all use the same pattern; the
            // ID passed to getEntityByID must match the entity's ID in EntityDB exactly, or the
            // GetComponent call on the result fails.
            btnMedStorage.interactable = true;

            imgMedStorageLock.SetActive(false);
        }
        if (!EntityDB.instance.getEntityByID("Storage3").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnHugeStorage.interactable = true;
            imgHugeStorageLock.SetActive(false);
        }

        //Cleanroom
        if (!EntityDB.instance.getEntityByID("CleanRoom").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnCleanRoom.interactable = true;
            imgCleanroomLock.SetActive(false);
        }
        //Chemical Processor
        if (!EntityDB.instance.getEntityByID("ChemicalProcessor").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnChemicalProcessor.interactable = true;
            imgChemicalProcessorLock.SetActive(false);
        }
        //Terminator
        if (!EntityDB.instance.getEntityByID("Terminator").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnTerminator.interactable = true;
            imgTerminatorLock.SetActive(false);
        }
        //Recycle Machine
        if (!EntityDB.instance.getEntityByID("RecycleMachine").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnRecycleMachine.interactable = true;
            imgRecycleLock.SetActive(false);
        }

        //Teleporter Reciever
        if (!EntityDB.instance.getEntityByID("TeleporterReciever").GetComponent<Machinery>().IsLockedByResearch())
        {
            // The receiver and each of the three transmitters are gated separately, so each
            // teleporter unlocks on its own research state.
            btnTeleporterReciever.interactable = true;
            imgTeleRecieverLock.SetActive(false);
        }
        //Teleporter Transmitter1
        if (!EntityDB.instance.getEntityByID("TeleporterTransmitter1").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnTeleporterTrans1.interactable = true;
            imgTeleTrans1Lock.SetActive(false);
        }
        //Teleporter Transmitter2
        if (!EntityDB.instance.getEntityByID("TeleporterTransmitter2").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnTeleporterTrans2.interactable = true;
            imgTeleTrans2Lock.SetActive(false);
        }
        //Teleporter Transmitter3
        if (!EntityDB.instance.getEntityByID("TeleporterTransmitter3").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnTeleporterTrans3.interactable = true;
            imgTeleTrans3Lock.SetActive(false);
        }

        //GlobalInventory Input
        if (!EntityDB.instance.getEntityByID("GlobalInventoryInput").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnGlobalInvIn.interactable = true;
            imgGI_InLock.SetActive(false);
        }
        //GlobalInventory Output
        if (!EntityDB.instance.getEntityByID("GlobalInventoryOutput").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnGlobalInvOut.interactable = true;
            imgGI_OutLock.SetActive(false);
        }

        //Selection Storage
        if (!EntityDB.instance.getEntityByID("SelectorStorage").GetComponent<Machinery>().IsLockedByResearch())
        {
            btnSelectionStorage.interactable = true;
            imgSelectorStorageLock.SetActive(false);
        }


        //FinancialAid/Loans
        if (ResearchDB.instance.GetResearchByID("FinancialAid").isResearched)
        {
            // Loans and the global inventory depend on research entries rather than on an entity's
            // Machinery, so they are read through ResearchDB.GetResearchByID.
            LoanButton.interactable = true;
            imgLoanLock.SetActive(false);
        }

        //Global Inventory
        if (ResearchDB.instance.GetResearchByID("GlobalInventory").isResearched)
        {
            GlobalInventoryButton.interactable = true;
            imgGlobalInventoryLock.SetActive(false);
        }

        // While the global inventory panel is open its slots are rebuilt every frame, so counts
        // that change while it is shown stay current.
        if (GlobalInventoryPanel.activeSelf)
        {
            // This runs before the counter refresh, so both displays come from the same frame's
            // data.
            LoadGlobalInventoryUISlots();
        }
        //Update objects stored
        UpdateEntityStoredText();

    }
    #endregion

    /// <summary>
    /// Resets the whole bar to its idle state: closes the entity panel, hides every panel, and
    /// returns all primary buttons to NormalSprite. Each toggle calls it before opening anything,
    /// which keeps only one panel open at a time.
    /// </summary>
    void DeactivateAll()
    {
        //Deactivate Buildings UI
        if (EntityUIManager.instance != null)
        {
            // Null-checked the same way as in Update, because this also runs from Start when the
            // entity UI manager may be absent.
            EntityUIManager.instance.CLosePanel();
        }
        MachinesPanel1.SetActive(false);
        MachinesPanel2.SetActive(false);
        MachinesPanel3.SetActive(false);
        LoansPanel.SetActive(false);
        GlobalInventoryPanel.SetActive(false);

        // Hiding the parent here covers LoansPanel and GlobalInventoryPanel too; the toggles must
        // re-enable it, or a child they activate would still not be visible.
        SubButtonsPanel.SetActive(false);
        ObjectivePanel.SetActive(false);

        //Reset all buttons backgrounds
        ConveyorButton.image.sprite = NormalSprite;
        // Every primary button is reset, including the conveyor button, so entering conveyor mode
        // and then opening any panel clears the conveyor highlight.
        MachineButton1.image.sprite = NormalSprite;
        MachineButton2.image.sprite = NormalSprite;
        MachineButton3.image.sprite = NormalSprite;
        LoanButton.image.sprite = NormalSprite;
        GlobalInventoryButton.image.sprite = NormalSprite;
        ObjectiveButton.image.sprite = NormalSprite;


    }

    /// <summary>
    /// Conveyor mode has no panel: it closes everything and only marks the conveyor button as
    /// pressed. Pressing it again runs the same steps and does not unpress it.
    /// </summary>
    public void ToogleConveyorMode()
    {
        //Deactivate Buildings UI
        DeactivateAll();

        ConveyorButton.image.sprite = pressedSprite;
    }

    #region "InventoryToggle"

    /// <summary>
    /// Pressing the button of the panel that is already open closes it; otherwise everything is
    /// closed and this panel opens with SubButtonsPanel and a pressed button. Example: with panel 2
    /// open, pressing button 1 hides panel 2, resets its sprite, then shows panel 1.
    /// </summary>
    public void ToogleMachineryPanel1()
    {
        //Deactivate Buildings UI

        if (MachinesPanel1.activeSelf)
        {
            DeactivateAll();
        }

        else
        {
            DeactivateAll();

            MachineButton1.image.sprite = pressedSprite;
            MachinesPanel1.SetActive(true);
            SubButtonsPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Same open/close logic as ToogleMachineryPanel1, for the second machine panel and its button.
    /// </summary>
    public void ToogleMachineryPanel2()
    {
        //Deactivate Buildings UI

        if (MachinesPanel2.activeSelf)
        {
            DeactivateAll();

        }

        else
        {
            DeactivateAll();

            MachineButton2.image.sprite = pressedSprite;
            MachinesPanel2.SetActive(true);
            SubButtonsPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Same open/close logic as ToogleMachineryPanel1, for the third machine panel and its button.
    /// </summary>
    public void ToogleMachineryPanel3()
    {
        //Deactivate Buildings UI

        if (MachinesPanel3.activeSelf)
        {
            DeactivateAll();
        }

        else
        {
            DeactivateAll();

            MachineButton3.image.sprite = pressedSprite;
            MachinesPanel3.SetActive(true);
            SubButtonsPanel.SetActive(true);
        }
    }


    //Loan button
    public void ToogleLoanPanel()
    {
        //Deactivate Buildings UI

        if (LoansPanel.activeSelf)
        {
            // The open/close check works the same way for loans as for the machine panels.
            DeactivateAll();
        }

        else
        {
            DeactivateAll();

            LoanButton.image.sprite = pressedSprite;
            LoansPanel.SetActive(true);
            SubButtonsPanel.SetActive(true);
        }
    }


    //Global Inventory
    public void ToogleGlobalInventoryPanel()
    {
        //Deactivate Buildings UI

        if (GlobalInventoryPanel.activeSelf)
        {
            DeactivateAll();
        }

        else
        {
            DeactivateAll();

            GlobalInventoryButton.image.sprite = pressedSprite;
            // Slots are filled before the panel is activated, so the panel never appears with
            // stale contents; Update keeps them current after that.
            LoadGlobalInventoryUISlots();
            GlobalInventoryPanel.SetActive(true);
            SubButtonsPanel.SetActive(true);
        }
    }

    //Load inventory slots when GlobalInventory is opened
    void LoadGlobalInventoryUISlots()
    {
        // Walks every UI slot, not every content entry. Example: with 10 slots and 4 entries in
        // GlobalInventoryContent, slots 0 to 3 are shown and filled and slots 4 to 9 are hidden.
        // Entries past the last slot are never displayed.
        for (int i = 0; i < GlobalInventorySlots.Length; i++)
        {
            //There are fewer/no items so skip
            if (i >= GameDataManager.instance.GlobalInventoryContent.Count)
            {
                // Hidden slots keep their old text and sprite; the next time they are shown those
                // values are overwritten.
                GlobalInventorySlots[i].gameObject.SetActive(false);
                continue;
            }

            GlobalInventorySlots[i].gameObject.SetActive(true);
            var txtBox = GlobalInventorySlots[i].GetComponentInChildren<Text>();
            var img = GlobalInventorySlots[i].Find("imgItemSpt").GetComponent<Image>();
            // An entry with quantity zero keeps its slot visible but blank, so item positions do
            // not shift when a stack runs out.
            if (GameDataManager.instance.GlobalInventoryContent[i].ItemQuantity > 0)
            {
                txtBox.text = GameDataManager.instance.GlobalInventoryContent[i].ItemQuantity.ToString();
                // The sprite is looked up from ItemDB by the entry's ItemID each time this runs,
                // which is every frame while the panel is open.
                img.sprite = ItemDB.instance.getSpriteOfItem(GameDataManager.instance.GlobalInventoryContent[i].ItemID);
            }
            else
            {
                txtBox.text = string.Empty;
                img.sprite = null;
            }

        }
    }

    //Update stored objects text
    void UpdateEntityStoredText()
    {
        //HAndlers
        IDQuantityRecord handler = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Handler");
        // Called each frame from Update. Every block repeats one pattern: find the stored record
        // by entity ID, write its quantity, and show the badge only when the quantity is above
        // zero. When hidden, the text is not cleared, but the old value is not visible.
        if (handler.Quantity > 0)
        {
            txtHandlerQuantity.text = handler.Quantity.ToString();
            txtHandlerQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtHandlerQuantity.transform.parent.gameObject.SetActive(false);
        }
        //Conveyors
        IDQuantityRecord conveyor = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Conveyor");
        // The ID strings here must match the IDs GameDataManager records in StoredEntities; a
        // mismatch makes Find come up empty for that entity.
        if (conveyor.Quantity > 0)
        {
            txtConveyorQuantity.text = conveyor.Quantity.ToString();
            txtConveyorQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtConveyorQuantity.transform.parent.gameObject.SetActive(false);
        }
        //Smelters
        IDQuantityRecord smelter = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Smelter");
        if (smelter.Quantity > 0)
        {
            txtSmelterQuantity.text = smelter.Quantity.ToString();
            txtSmelterQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtSmelterQuantity.transform.parent.gameObject.SetActive(false);
        }
        //Intermediates
        IDQuantityRecord intermediate = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "IntermediateAssembly");
        // The intermediate machine is stored under the ID "IntermediateAssembly", which differs
        // from the field name txtIntermediateQuantity.
        if (intermediate.Quantity > 0)
        {
            txtIntermediateQuantity.text = intermediate.Quantity.ToString();
            txtIntermediateQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtIntermediateQuantity.transform.parent.gameObject.SetActive(false);
        }
        //ProductMakers
        IDQuantityRecord maker = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "ProductMaker");
        if (maker.Quantity > 0)
        {
            txtMakerQuantity.text = maker.Quantity.ToString();
            txtMakerQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtMakerQuantity.transform.parent.gameObject.SetActive(false);
        }
        //Importers
        IDQuantityRecord importer = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Importer");
        if (importer.Quantity > 0)
        {
            txtImporterQuantity.text = importer.Quantity.ToString();
            txtImporterQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtImporterQuantity.transform.parent.gameObject.SetActive(false);
        }
        //Exporters
        IDQuantityRecord exporter = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Exporter");
        if (exporter.Quantity > 0)
        {
            txtExporterQuantity.text = exporter.Quantity.ToString();
            txtExporterQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtExporterQuantity.transform.parent.gameObject.SetActive(false);
        }
        //ResearchLab
        IDQuantityRecord lab = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "ResearchLab");
        if (lab.Quantity > 0)
        {
            txtResearchLabQuantity.text = lab.Quantity.ToString();
            txtResearchLabQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtResearchLabQuantity.transform.parent.gameObject.SetActive(false);
        }
        //CleanRoom
        IDQuantityRecord cleanroom = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "CleanRoom");
        if (cleanroom.Quantity > 0)
        {
            txtCleanroomQuantity.text = cleanroom.Quantity.ToString();
            txtCleanroomQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtCleanroomQuantity.transform.parent.gameObject.SetActive(false);
        }

        //ChemicalProcessor
        IDQuantityRecord CP = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "ChemicalProcessor");
        if (CP.Quantity > 0)
        {
            txtChemicalProcessorQuantity.text = CP.Quantity.ToString();
            txtChemicalProcessorQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtChemicalProcessorQuantity.transform.parent.gameObject.SetActive(false);
        }
        //Terminator
        IDQuantityRecord Terminator = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Terminator");
        if (Terminator.Quantity > 0)
        {
            txtTerminatorQuantity.text = Terminator.Quantity.ToString();
            txtTerminatorQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtTerminatorQuantity.transform.parent.gameObject.SetActive(false);
        }

        //Recycle Machine
        IDQuantityRecord Recycle = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "RecycleMachine");
        if (Recycle.Quantity > 0)
        {
            txtRecycleMachineQuantity.text = Recycle.Quantity.ToString();
            txtRecycleMachineQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtRecycleMachineQuantity.transform.parent.gameObject.SetActive(false);
        }

        //Storage Class 1
        IDQuantityRecord Storage1 = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Storage1");
        // The three storage classes use the entity IDs Storage1, Storage2 and Storage3, the same
        // IDs that gate btnStorage, btnMedStorage and btnHugeStorage in Update.
        if (Storage1.Quantity > 0)
        {
            txtStorage1Quantity.text = Storage1.Quantity.ToString();
            txtStorage1Quantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtStorage1Quantity.transform.parent.gameObject.SetActive(false);
        }
        //Storage Class 2
        IDQuantityRecord Storage2 = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Storage2");
        if (Storage2.Quantity > 0)
        {
            txtStorage2Quantity.text = Storage2.Quantity.ToString();
            txtStorage2Quantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtStorage2Quantity.transform.parent.gameObject.SetActive(false);
        }

        //Storage Class 3
        IDQuantityRecord Storage3 = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "Storage3");
        if (Storage3.Quantity > 0)
        {
            txtStorage3Quantity.text = Storage3.Quantity.ToString();
            txtStorage3Quantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtStorage3Quantity.transform.parent.gameObject.SetActive(false);
        }

        //Selector Storage
        IDQuantityRecord SSTR = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "SelectorStorage");
        if (SSTR.Quantity > 0)
        {
            txtSelectorStorageQuantity.text = SSTR.Quantity.ToString();
            txtSelectorStorageQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtSelectorStorageQuantity.transform.parent.gameObject.SetActive(false);
        }

        //Teleporter Reciever
        IDQuantityRecord TR = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "TeleporterReciever");
        // The teleporter counters use the same entity IDs as the teleporter unlock checks in
        // Update.
        if (TR.Quantity > 0)
        {
            txtTeleporterRecieverQuantity.text = TR.Quantity.ToString();
            txtTeleporterRecieverQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtTeleporterRecieverQuantity.transform.parent.gameObject.SetActive(false);
        }

        //Teleporter Transmitter1
        IDQuantityRecord TT1 = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "TeleporterTransmitter1");
        if (TT1.Quantity > 0)
        {
            txtTeleporterTrans1Quantity.text = TT1.Quantity.ToString();
            txtTeleporterTrans1Quantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtTeleporterTrans1Quantity.transform.parent.gameObject.SetActive(false);
        }

        //Teleporter Transmitter2
        IDQuantityRecord TT2 = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "TeleporterTransmitter2");
        if (TT2.Quantity > 0)
        {
            txtTeleporterTrans2Quantity.text = TT2.Quantity.ToString();
            txtTeleporterTrans2Quantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtTeleporterTrans2Quantity.transform.parent.gameObject.SetActive(false);
        }

        //Teleporter Transmitter3
        IDQuantityRecord TT3 = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "TeleporterTransmitter3");
        if (TT3.Quantity > 0)
        {
            txtTeleporterTrans3Quantity.text = TT3.Quantity.ToString();
            txtTeleporterTrans3Quantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtTeleporterTrans3Quantity.transform.parent.gameObject.SetActive(false);
        }

        //GlobalInventoryInput
        IDQuantityRecord GIIn = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "GlobalInventoryInput");
        // The global inventory input and output machines are counted under the same IDs that gate
        // btnGlobalInvIn and btnGlobalInvOut in Update.
        if (GIIn.Quantity > 0)
        {
            txtGI_InQuantity.text = GIIn.Quantity.ToString();
            txtGI_InQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtGI_InQuantity.transform.parent.gameObject.SetActive(false);
        }

        //GlobalInventoryOutput
        IDQuantityRecord GIOut = GameDataManager.instance.StoredEntities.Find(rec => rec.ItemID == "GlobalInventoryOutput");
        if (GIOut.Quantity > 0)
        {
            txtGI_OutQuantity.text = GIOut.Quantity.ToString();
            txtGI_OutQuantity.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtGI_OutQuantity.transform.parent.gameObject.SetActive(false);
        }




    }

    //Objectives Button Events
    public void ToogleObjectivePanel()
    {
        //Deactivate Buildings UI

        if (ObjectivePanel.activeSelf)
        {
            // Same open/close logic as the machine panel toggles; the objective panel is also a
            // child shown together with SubButtonsPanel.
            DeactivateAll();
        }

        else
        {
            DeactivateAll();

            ObjectiveButton.image.sprite = pressedSprite;
            ObjectivePanel.SetActive(true);
            SubButtonsPanel.SetActive(true);
        }
    }

    #endregion

    //Show the Item Database Panel
    public void btnShowItemDB()
    {
        // Opens the item database panel by calling ShowPanel with null and true; nothing here
        // depends on which bar panel is open.
        ItemUIPanelManager.instance.ShowPanel(null, true);
    }



    public void ClearGlobalInventorySlot()
    {

    }
}
