/*
 * Builds the level's scene objects from config. LoadLevel resolves the level, layout and visual
 * style for the match, picks a random prefab variant for each placed object, and loads it from
 * Resources under "Prefabs/". The room, obstacles, touch areas with seats, decorations, safe zone
 * and food object are built only while their holders are empty, so a later call on the same
 * instance keeps them. Patrons, the hero, the watcher, the principal and `odie` are destroyed and
 * rebuilt on every call. The call ends by creating LevelData and dispatching the tutorial setup.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using Assets.Scripts.Lasagna.Infrastructure;
using TabTale;

//Game controller
public partial class Game : GameView
{
    /// <summary>
    /// Two lookups for placing patrons: one from a touch area id to its description, the other from
    /// that description to the Seat built for it.
    /// </summary>
    private Dictionary<LocatorDescription, Seat> touchAreaDescriptionToSeat = new Dictionary<LocatorDescription, Seat>(10);
    private Dictionary<int, LocatorDescription> touchAreaIdToDescription = new Dictionary<int, LocatorDescription>(10);
    /// <summary>
    /// Kept after building so the safe zone can be aligned with the nearest obstacle.
    /// </summary>
    private List<Transform> allObstacels = new List<Transform>(30);
    private List<Transform> allTouchAreas = new List<Transform>(30);
    [HideInInspector]
    public List<Transform> allPatrons = new List<Transform>(30);
    private List<Transform> allDecorations = new List<Transform>(30);
    public List<Seat> allSeats = new List<Seat>(30);
    [HideInInspector]
    public Room room;
    /// <summary>
    /// Reused if it already exists. It is also the hero's start marker.
    /// </summary>
    private Transform safeZoneTransform;
    /// <summary>
    /// The touch area whose id matches the level's safe zone. It is skipped as a seat and used only
    /// to position the safe zone.
    /// </summary>
    private LocatorDescription safeZoneDescription;
    private Transform watcherTransform;
    private Transform principalTransform;
    public LevelConfigData level;
    private Transform disgustingFood;
    [HideInInspector]
    public WatcherBeamConfigData principalBeamConfig;
    [Header("Safe Zone Offset")]
    public float safeZoneYOffset = -1.37f;
    public float safeZoneZOffset = -0.9f;
    [HideInInspector]
    public WatcherBeam watcherBeam;
    [HideInInspector]
    public Odie odie;
    /// <summary>
    /// How far above the safe zone sitting spot the food object is placed.
    /// </summary>
    private float yOffsetFromTheSittingSpot = 1f;

    #region LEVEL_LOADING
    private void LoadLevel()
    {
        
		Canvas canvas = GameObject.Find ("Canvas").GetComponent<Canvas>();

		// The level config comes from the level stored on the current match. The layout and visual
		// style are then looked up by that config's names.
		level = levelConfigModel.GetConfig( matchStateModel.GetLevel( ) ); 
        LayoutConfigData layout = layoutModel.GetConfig(level.layout);
		VisualStyleConfigData visualConfig = visualStyleModel.GetConfig( level.visualStyle );
        GameObject prefab;
        GameObject go;
        Transform tr;
        
		//###ROOM

        if (room == null)
        {
            // The room is instantiated at z 100 and only when none exists yet.
            prefab = Resources.Load("Prefabs/" + visualConfig.background) as GameObject;
            go = GameObject.Instantiate(prefab, new Vector3(0, 0, 100), Quaternion.identity);
		    tr = go.transform;
            room = go.GetComponent<Room>();
            if (room == null)
            {
                crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Room_Is_Not_Defined_Null_Value");
            }
        }
        //###OBSTACLES
        if (allObstacels.Count == 0)
        {
            foreach (LocatorDescription description in layout.obstacleDescriptions)
            {
                var variants = visualConfig.obstaclesToChoices[description.itemName];
                // Integer Random.Range excludes its maximum, so each entry of the variant list can
                // be picked.
                string choicename = variants[UnityEngine.Random.Range(0, variants.Count)];
                prefab = Resources.Load("Prefabs/" + choicename) as GameObject;
                go = GameObject.Instantiate(prefab, description.localPosition, Quaternion.identity);
                tr = go.transform;

                // The visual child is moved to the GameZOffset of the locator position. A Table
                // instead uses the world position of its highest marker, when it has one.
                Vector3 offsetedPosition = description.localPosition.GameZOffset();

                Table tb = go.GetComponent<Table>();
                if (tb != null)
                {
                    Transform highest = tb.GetHighestMarker();
                    if (highest != null)
                    {
                        offsetedPosition = highest.position.GameZOffset();
                    }
                    tb.visual.localPosition = offsetedPosition;
                }
                else
                {
                    tr.GetChild(0).transform.localPosition = offsetedPosition;
                }
                tr.localRotation = description.localRotation;
                allObstacels.Add(tr);
            }
        }
        //###TOUCH AREAS
        if (allTouchAreas.Count == 0)
        {
            // The seat maps are cleared before the touch areas are rebuilt, so they only hold
            // seats from this build.
            touchAreaDescriptionToSeat.Clear();
            allSeats.Clear();
            foreach (LocatorDescription description in layout.touchAreaDescriptions)
            {
                if (description.id == level.safeZoneDescription.id)
                {
                    safeZoneDescription = description;
                    continue;
                }
                touchAreaIdToDescription[description.id] = description;
                var variants = visualConfig.touchPositionsToChoices[description.itemName];
                string choicename = variants[UnityEngine.Random.Range(0, variants.Count)];
                prefab = Resources.Load("Prefabs/" + choicename) as GameObject;
                go = GameObject.Instantiate(prefab, description.localPosition, Quaternion.identity);
                tr = go.transform;
                tr.localRotation = description.localRotation;
                var seat = go.GetComponent<Seat>();
                Vector3 offsetedPosition = description.localPosition.GameZOffset();
                seat.visual.localPosition = offsetedPosition;
                //Update hotspots Z position
                foreach (var hotSpot in seat.hotSpots) {
                    Vector3 newPosition = hotSpot.position;
                    newPosition.z = seat.visual.position.z;
                    hotSpot.position = newPosition;
                }
                touchAreaDescriptionToSeat[description] = seat;
                allTouchAreas.Add(tr);
                allSeats.Add(seat);
            }
            if (allSeats.Count == 0)
            {
                crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Count_AllSeats_Is_Zero");
            }
        }
        //###DECORATIONS
        if (allDecorations.Count == 0)
        {
            foreach (LocatorDescription description in layout.decorationDescriptions)
            {
                var variants = visualConfig.decorationToChoices[description.itemName];
                string choicename = variants[UnityEngine.Random.Range(0, variants.Count)];
                prefab = Resources.Load("Prefabs/" + choicename) as GameObject;
                go = GameObject.Instantiate(prefab, description.localPosition, Quaternion.identity);
                tr = go.transform;
                Vector3 offsetedPosition = description.localPosition.GameZOffset();
                tr.GetChild(0).transform.localPosition = offsetedPosition;
                tr.localRotation = description.localRotation;
                allDecorations.Add(tr);
            }
        }

        //###PATRONS
        foreach (Transform patronTransform in allPatrons)
        {
            // Patrons are destroyed and recreated on every load, so each attempt starts with fresh
            // patron objects.
            GameObject.Destroy(patronTransform.gameObject);
        }
        allPatrons.Clear();
		
		foreach( PatronDescription patronDescription in level.patrons )
        {
            LocatorDescription auxDescription = null; 
            // A patron whose location is not a known touch area, including the safe zone's id, is
            // skipped with a breadcrumb instead of being placed.
            if (!touchAreaIdToDescription.TryGetValue(patronDescription.location.id, out auxDescription))
            {
                Debug.LogWarning("Patron: " + patronDescription.patronName+ " is connected to an unexisting chair or a safe zone. Maybe layout was changed?");
                crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Patron_" + patronDescription.patronName + "_On_Unexisting_Chair");
                continue;
            }
            Seat patronsSeat = null; 
            if (!touchAreaDescriptionToSeat.TryGetValue(auxDescription, out patronsSeat))
            {
                Debug.LogWarning("seat not found for touch area " + auxDescription.id);
                crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Seat_Not_Found_For_Touch_Area_" + auxDescription.id);
                continue;
            }
            
			PatronConfigData patronData = patronModel.GetConfig( patronDescription.patronName );

			 var variants = visualConfig.patronToChoices[patronData.visual];
			 string choicename = variants[UnityEngine.Random.Range(0, variants.Count)];
			 prefab = Resources.Load("Prefabs/"+choicename) as GameObject;
			 go = GameObject.Instantiate(prefab, auxDescription.localPosition, Quaternion.identity);
			 tr = go.transform;

			 Patron patron = go.GetComponent<Patron>();
			 // The patron visual sits half a unit along +z from its seat's visual.
			 patron.visual.localPosition = patronsSeat.visual.localPosition + Vector3.forward * 0.5f;
			 // The seat and the patron reference each other so that either can find the other.
			 patronsSeat.patron = patron;
			 patron.seat = patronsSeat;
			 patron.config = patronData;
			 allPatrons.Add(tr);
			
			 // Each patron gets three markers parented to its visual and hidden. The check mark is
			 // shown in riot mode and the x mark in anger management.
			 prefab = Resources.Load("Prefabs/"+"Checkmark") as GameObject;
			 go = GameObject.Instantiate(prefab, patron.transform.position, Quaternion.identity);
			 go.transform.parent = patron.visual;
			 go.transform.position = patron.visual.transform.position;
			 patron.checkMark = go.transform;
			 patron.checkMark.gameObject.SetActive(false);
			
			 prefab = Resources.Load("Prefabs/"+"XMark") as GameObject;
			 go = GameObject.Instantiate(prefab, patron.transform.position, Quaternion.identity);
			 go.transform.parent = patron.visual;
			 go.transform.position = patron.visual.transform.position;
			 patron.xMark = go.transform;
			 patron.xMark.gameObject.SetActive(false);
			
			
			 prefab = Resources.Load("Prefabs/"+"glow_red_patron_leaving") as GameObject;
			 go = GameObject.Instantiate(prefab, patron.transform.position, Quaternion.identity);
			 go.transform.parent = patron.visual;
			 go.transform.position = patron.visual.transform.position;
			 patron.redGlowWhenLeaving = go.transform;
			 patron.redGlowWhenLeaving.gameObject.SetActive(false);
        }
        // Load saveZone     
        Seat chair = null;
        if (safeZoneTransform != null) {
            chair = safeZoneTransform.gameObject.GetComponent<Seat>();
        }
        else
        {
            string variant = visualConfig.safeZoneChoices[UnityEngine.Random.Range(0, visualConfig.safeZoneChoices.Count)];
            prefab = Resources.Load("Prefabs/" + variant) as GameObject;
            go = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
            go.name = "SafeZone";
            chair = go.GetComponent<Seat>();

            safeZoneTransform = go.transform;
            safeZoneTransform.localPosition = safeZoneDescription.localPosition;
            
            Vector3 newVisualPosition = chair.visual.localPosition;
            // The safe zone visual is pushed to a local z of 80.
            newVisualPosition.z = 80;
            chair.visual.localPosition = newVisualPosition;

            // The sitting spot's z is derived from its y. For example, y 2 gives z 11.
            chair.sittingSpot.position = new Vector3(chair.sittingSpot.position.x, chair.sittingSpot.position.y, 1.0f + chair.sittingSpot.position.y * 5.0f);


            // The safe zone is aligned against the nearest obstacle when that obstacle has a
            // Table component.
            float distance = float.PositiveInfinity;
            Transform target = null;
            foreach (var obst in allObstacels)
            {
                // Squared distance is enough to find the nearest obstacle and avoids a square
                // root.
                float dist = Vector3.SqrMagnitude(obst.position - safeZoneTransform.position);
                if (dist < distance)
                {
                    distance = dist;
                    target = obst;
                }
            }
            if (target != null && target.GetComponent<Table>() != null)
            {
                target.gameObject.name = "TARGET";
                Table tb = target.GetComponent<Table>();
                // For example, a table upper bound at y 3 with the default offsets places the spot
                // at y 1.63, 0.9 in front of the table visual's z.
                newVisualPosition.x = safeZoneTransform.position.x;
                newVisualPosition.y = tb.upperBoundLocator.position.y + safeZoneYOffset;
                newVisualPosition.z = tb.visual.position.z + safeZoneZOffset;
                chair.sittingSpot.position = newVisualPosition;
            }
        }
            
        if (chair == null)
        {
            crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Safe_Zone_Is_Null");
        }

        if (hero != null)
        {
            Destroy(hero.gameObject);
        }
        prefab = Resources.Load("Prefabs/" + "Garfield") as GameObject;
        // Instantiated far off at y 1000, then moved onto the safe zone sitting spot with its
        // visual centered.
        go = GameObject.Instantiate(prefab, new Vector3(0, 1000, 0), Quaternion.identity);
        hero = go.GetComponent<Hero>();
        hero.startMarker = safeZoneTransform.gameObject;
        hero.gameObject.transform.position = chair.sittingSpot.position;
        hero.visual.localPosition = Vector3.zero;
        if (hero == null)
        {
            crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Hero_Is_Null");
        }
        
        if (disgustingFood == null)
        {
            go = GameObject.Instantiate(room.disgustingFood, new Vector3(0, 1000, 0), Quaternion.identity);
            disgustingFood = go.transform;
            // Placed one unit above the sitting spot and one unit lower in z.
            disgustingFood.transform.position = chair.sittingSpot.position + new Vector3(0, yOffsetFromTheSittingSpot, -1.0f);
        }

        // Destroy watcher

        if (watcherTransform != null)
        {
            // The previous watcher is destroyed before a new one is made from the level's watcher
            // config.
            Destroy(watcherTransform.gameObject);
        }

        WatcherConfigData watcherConfig = watcherModel.GetConfig( level.watcher );
        var choic = visualConfig.watcherToChoices[watcherConfig.visualName];
        string choic_name = choic[UnityEngine.Random.Range(0, choic.Count)];
        prefab = Resources.Load("Prefabs/" + choic_name) as GameObject;
        go = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        watcherTransform = go.transform;
        // Parented to the room's watcher position with a zero local offset.
        watcherTransform.parent = room.watcherPosition;
        watcherTransform.localPosition = Vector3.zero;

        WatcherBeam beam = go.GetComponent<Watcher>().watcherBeam;
        watcherBeam = beam;
        // The beam's placement is saved in `originalPosition` before the beam is moved 1000 units
        // along z.
        watcherBeam.originalPosition = beam.transform.position;
        beam.transform.position += new Vector3(0, 0, 1000);
        // Weighted beam configs are appended to the lists already on the prefab's beam, normal
        // beams and alert beams separately.
        foreach (WeightedItem description in watcherConfig.normalBeams)
        {
            WatcherBeamDescription newDescription = new WatcherBeamDescription();
            newDescription.weight = description.weight;
            newDescription.config = watcherBeamModel.GetConfig(description.itemId);
            beam.beams.Add(newDescription);
        }
        foreach (WeightedItem description in watcherConfig.alertBeams)
        {
            WatcherBeamDescription newDescription = new WatcherBeamDescription();
            newDescription.weight = description.weight;
            newDescription.config = watcherBeamModel.GetConfig(description.itemId);
            beam.alertBeams.Add(newDescription);
        }
        
        // Destroy principal 
        
        if (principalTransform != null)
        {
            Destroy(principalTransform.gameObject);
        }
        // A principal appears only when the level allows at least one appearance. Its beams come
        // from the same watcher config as the watcher's.
        if (level.principalMaxAppearances > 0)
        {
            WatcherConfigData principalConfig = watcherModel.GetConfig( level.watcher );
            var ch = visualConfig.principaChoices;
            string name = ch[UnityEngine.Random.Range(0, ch.Count)];
            prefab = Resources.Load("Prefabs/" + name) as GameObject;
            go = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
            principalTransform = go.transform;
            principalTransform.parent = room.transform;
            principalTransform.position = room.principalPosition.transform.position;

            WatcherBeam beam_principal = go.GetComponent<Watcher>().watcherBeam;
            beam_principal.originalPosition = beam_principal.transform.position;
            beam_principal.transform.position += new Vector3(0, 0, 1000);
            foreach (WeightedItem description in principalConfig.normalBeams)
            {
                WatcherBeamDescription new_principal_Description = new WatcherBeamDescription();
                new_principal_Description.weight = description.weight;
                new_principal_Description.config = watcherBeamModel.GetConfig(description.itemId);
                beam_principal.beams.Add(new_principal_Description);
            }
            foreach (WeightedItem description in principalConfig.alertBeams)
            {
                WatcherBeamDescription new_principal_Description = new WatcherBeamDescription();
                new_principal_Description.weight = description.weight;
                new_principal_Description.config = watcherBeamModel.GetConfig(description.itemId);
                beam_principal.alertBeams.Add(new_principal_Description);
            }
            if (principalTransform == null)
            {
                crashTools.AddBreadCrumb("Load_Level_" + level.id + "_Principal_Is_Null");
            }
        }
        
        //Destoy Odie
        
        if (odie != null)
        {
            Destroy(odie.gameObject);
        }
        prefab = Resources.Load("Prefabs/" + "Odie") as GameObject;
        GameObject odieObject = GameObject.Instantiate(prefab, new Vector3(-13, 0, 0), Quaternion.identity);
        odie = odieObject.transform.GetComponent<Odie>();

        // LevelData is created last, from the resolved config. InitializeLevel reads it right
        // after this call.
        levelData = new LevelData(level);
        setupTutorialInLevel.Dispatch(level);
        principalBeamConfig = watcherBeamModel.GetWatcherBeamConfigById("Nermal beam");
        // The configured minimum start time for patrons leaving is checked against the leaving
        // announcement duration. A smaller value is only logged as an error.
        if (levelData.config.patronDisappearanceStartTime.min < generalParameterConfig.GetFloat("LeavingAnnouncementDuration"))
        {
            Debug.LogError("ERROR: Patron DisappearanceStartTime cannot be less than LeavingAnnouncementDuration in GeneralEditor!");
        }
    }
    #endregion
}
