/*
 * Keeps the list of placeable prefabs assigned to AllEntities and serves lookups by their string
 * ID, which the constants name. The first EntityDB to run Awake becomes the static instance.
 * Callers fetch a prefab, clone it into the scene, or collect one sprite per prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityDB : MonoBehaviour
{
    public const string ConveyorID = "Conveyor";
    public const string HandlerID = "Handler";
    public const string SmelterID = "Smelter";
    public const string IntermediateAssemblyID = "IntermediateAssembly";
    public const string ProductMakerID = "ProductMaker";
    public const string ImporterID = "Importer";
    public const string ExporterID = "Exporter";
    public const string CleanRoomID = "CleanRoom";
    public const string ResearchLabID = "ResearchLab";
    public const string SelectorStorageID = "SelectorStorage";
    public const string GlobalInventoryOutputID = "GlobalInventoryOutput";
    public const string GlobalInventoryInputID = "GlobalInventoryInput";
    public const string StorageID = "Storage1";
    public const string MediumStorageID = "Storage2";
    public const string HugeStorageID = "Storage3";
    public const string ChemProcessorID = "ChemicalProcessor";
    public const string TerminatorID = "Terminator";
    public const string TeleporterRecieverID = "TeleporterReciever";
    public const string TeleporterTrans1ID = "TeleporterTransmitter1";
    public const string TeleporterTrans2ID = "TeleporterTransmitter2";
    public const string TeleporterTrans3ID = "TeleporterTransmitter3";
    public const string RecycleMachineID = "RecycleMachine";
    /// <summary>
    /// Stays null until an Awake runs; later EntityDB objects leave it unchanged.
    /// </summary>
    public static EntityDB instance;
    public List<Placeable> AllEntities;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public Placeable getEntityByID(string ID)
    {
        // Scans linearly and returns the first item whose ID matches, so with duplicate IDs the
        // earlier entry wins; with no match it returns null.
        Placeable thing = AllEntities.Find(item => item.ID == ID);
        return thing;
    }

    public List<Placeable> getAllEntities()
    {
        // Hands back the list itself rather than a copy, so a caller's edits change the database.
        return AllEntities;
    }

    public GameObject getNewEntityInstance(string ID)
    { 
        // The ID must match an entry, since the result of the lookup is dereferenced without a
        // check.
        return (GameObject) Instantiate(getEntityByID(ID).gameObject);
    }

    public List<Sprite> getSpritesOfEntites()
    {
        List<Sprite> sprites = new List<Sprite>();
        foreach(Placeable p in AllEntities)
        {
            // Takes the sprite of the first SpriteRenderer on the prefab or its children, keeping
            // the order of AllEntities.
            sprites.Add(p.GetComponentInChildren<SpriteRenderer>().sprite);
        }
        return sprites;
    }
}
