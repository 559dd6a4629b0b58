// Builds in code what the engine's scene and prefabs hold: the objects, their components, the
// inspector references the scripts read and the children they look up, with blank placeholder art.
using System;
using System.Linq;
using System.Reflection;
using Recycling_Cents;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wire fills only fields that are still null, so each reference set by hand before a Wire call is
/// kept, and the order of steps below matters.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Menu and page order: index 0 is the page shown first, and each index becomes its PageIndex.
    /// Each name needs a matching public SV_Container_ field on WC_InstituteWindowController, or
    /// the reflection lookup in WindowParts returns null and the call fails.
    /// </summary>
    static readonly string[] InstitutePages = { "DiagnosticTools", "Engine", "Battery", "Rims", "Brakes", "Windows", "Body" };

    /// <summary>Builds the scene on a save folder, then starts it as the engine does: Awake, then a first frame.</summary>
    public static void BuildAndStart(string saveFolder)
    {
        // Clears whatever an earlier build left in the engine before anything new is created.
        Engine.Reset();
        // Set before Build and Play, so DatabaseController.Awake, which reads it, opens
        // Database.db in the given folder whenever that Awake runs.
        Application.persistentDataPath = saveFolder;
        Build();
        Engine.Play();
        // One frame of the same length the wait command uses.
        Engine.Frame(Commands.FrameSeconds);
    }

    static void Build()
    {
        // All the controllers share this one object, and the children their references need are
        // created under it.
        var controllers = new GameObject("GameController");
        foreach (Type t in new[] { typeof(GameController), typeof(DatabaseController), typeof(TutorialController), typeof(InstituteController),
            typeof(ShowroomController), typeof(RecyclingFactoryController), typeof(SoundController), typeof(AdvertisingController),
            typeof(AbsenceTimer), typeof(Controller_Oasis), typeof(VehiclePressController), typeof(StockroomController) })
        {
            Wire(Add(controllers, t), controllers.transform);
        }

        Transform canvas = new GameObject("Canvas").transform;
        // Every type in WindowController's assembly whose name starts with WC_ becomes
        // Canvas/<type name> with a Container child; the cast expects each of them to derive from
        // WindowController.
        foreach (Type t in typeof(WindowController).Assembly.GetTypes().Where(t => t.Name.StartsWith("WC_")))
        {
            var window = (WindowController)Add(Child(canvas, t.Name), t);
            window.Container = Child(window.transform, "Container");
            // WindowParts runs before Wire, so what it assigns is already non-null and Wire leaves
            // it alone instead of making plain children for it.
            WindowParts(window);
            Wire(window, window.Container.transform);
        }
        for (int step = 1; step <= 13; step++)
        {
            // Looks for a TutorialStep_<n> class in the assembly named Game and falls back to the
            // base controller when there is none.
            Type t = Type.GetType("TutorialStep_" + step + ", Game") ?? typeof(TutorialWindowController);
            var tutorial = (TutorialWindowController)Add(Child(canvas, "Tutorial_Step_" + step), t);
            // Steps 1, 2, 5 and 13 are flagged last; the other nine are not.
            tutorial.TutorialStepLast = step == 1 || step == 2 || step == 5 || step == 13;
            tutorial.Container = Child(tutorial.transform, "Container");
            // Child reuses existing names, so Window and Background_Inner are created once and
            // shared by the title and both buttons.
            Child<Text>(tutorial.Container.transform, "Window/txt_Title");
            Child<Button>(tutorial.Container.transform, "Window/Background_Inner/btn_OK");
            Child<Button>(tutorial.Container.transform, "Window/Background_Inner/btn_SkipTutorial");
        }

        var showroom = new GameObject("Showroom");
        var vehicleTab = showroom.AddComponent<UI_C_Showroom_Tab_Vehicles>();
        // Prefab fields are set by hand because Wire skips every field whose name starts with
        // prefab_.
        vehicleTab.prefab_VehicleSellBar = Prefab<UI_C_VehicleSellBar>("VehicleSellBar").gameObject;
        Wire(vehicleTab, showroom.transform);
        Wire(showroom.AddComponent<UI_C_Showroom_UpgradeSpace_Retail>(), showroom.transform);
        // These three components get no Wire call, so their references stay as the class leaves
        // them.
        showroom.AddComponent<UI_C_Showroom_Tab_Staff>();
        showroom.AddComponent<UI_C_Showroom_UpgradeSpace_Staff>();
        showroom.AddComponent<UI_C_Showroom_Tab_Marketing>();

        var ramp = new GameObject("Ramp_1");
        var diagnostic = ramp.AddComponent<UI_C_RampDiagnosticController>();
        // The single ramp built here is slot 1.
        diagnostic.CurrentRampSlotID = 1;
        var diagnosticPanel = ramp.AddComponent<UI_C_VehicleOnRampPanel_Diagnostic>();
        diagnosticPanel.prefab_DiagnosticScannerBox = Prefab<UI_C_DiagnosticScannerBox>("DiagnosticScannerBox").gameObject;
        var repairBar = Prefab<UI_C_RepairBar_VehiclePart_Controller>("RepairBar_VehiclePart");
        repairBar.prefab_NeededMaterialBox = Prefab<UI_C_RepairingMaterialBox>("NeededMaterialBox").gameObject;
        // These three buttons were created by the Wire call inside Prefab; here they are set to
        // start hidden.
        foreach (Button button in new[] { repairBar.btn_VehiclePartRepaired, repairBar.btn_VehiclePartRepair, repairBar.btn_LearnSkill })
        {
            button.gameObject.SetActive(false);
        }
        var repairPanel = ramp.AddComponent<UI_C_VehicleOnRampPanel_Repair>();
        repairPanel.prefab_RepairBar_VehiclePart = repairBar.gameObject;
        // The send-to-showroom panel is added inline and wired, along with the other three, under
        // the ramp.
        foreach (Component c in new Component[] { diagnostic, diagnosticPanel, repairPanel, ramp.AddComponent<UI_C_VehicleOnRampPanel_SendToVehicleShowroom>() })
        {
            Wire(c, ramp.transform);
        }

        var institute = new GameObject("Institute");
        Wire(institute.AddComponent<UI_Institute>(), institute.transform);

        var mainRoad = new GameObject("MainRoad");
        CreateRoads roads = mainRoad.AddComponent<CreateRoads>();
        // The road controller points at its own object.
        roads.MainRoad = mainRoad;
        // Five blank sprites, named Road_4_Lines_1 to Road_4_Lines_5.
        roads.Road_4_Lines = Enumerable.Range(1, 5).Select(i => new Sprite { name = "Road_4_Lines_" + i }).ToArray();
    }

    // The prefabs and children a window instantiates or looks up by name.
    static void WindowParts(WindowController window)
    {
        // Each window type gets only what its branch builds; windows of any other type pass
        // through untouched.
        if (window is WC_BuyDiagnosticScannerWindow buy)
        {
            // The two packs differ only in the name of the cost label.
            buy.prefab_DiagnosticScannerPricePack_Money = PricePack("txt_MoneyCost");
            buy.prefab_DiagnosticScannerPricePack_Diamond = PricePack("txt_DiamondCost");
        }
        else if (window is WC_SWATTeamConfiscate swat)
        {
            // Engine.MakePrefab is given the new root before its children are added.
            swat.prefab_ConfiscatedItemBar = Engine.MakePrefab(new GameObject("ConfiscatedItemBar"));
            Child<Text>(swat.prefab_ConfiscatedItemBar.transform, "txt_ItemName");
            Child<Text>(swat.prefab_ConfiscatedItemBar.transform, "txt_ItemCount");
            Child<Image>(swat.prefab_ConfiscatedItemBar.transform, "img_ItemIcon");
        }
        else if (window is WC_ShowroomVehicleSettingsWindow settings)
        {
            settings.prefab_UsedMaterialBox = Engine.MakePrefab(new GameObject("UsedMaterialBox"));
            settings.prefab_UsedMaterialBox.AddComponent<Image>();
            Child<Text>(settings.prefab_UsedMaterialBox.transform, "txt_UsedMaterialCount");
            // Naming the fields limits this Wire call to them, so they are built under
            // SpeedUpPanel rather than under Container; the later general Wire then skips them as
            // already set.
            Wire(settings, Child(settings.Container.transform, "SpeedUpPanel").transform, "txt_ReduceValue", "txt_SpeedUpTimer", "txt_SpeedUpValue", "btn_ReduceSellTime");
            Wire(settings, Child(settings.Container.transform, "SellItemBonusPanel").transform, "Item_1", "Item_2", "Item_3", "Item_4", "Item_5");
        }
        else if (window is WC_InstituteWindowController institute)
        {
            // The bar's children use slash paths, so CostBackground and btn_StartLearningSkill are
            // each created once and then reused by the later paths.
            GameObject bar = institute.prefab_RepairingSkillBar = Engine.MakePrefab(new GameObject("RepairingSkillBar"));
            Child<Image>(bar.transform, "CostBackground/img_SkillCost");
            Child<Text>(bar.transform, "CostBackground/txt_SkillDuartionValue");
            Child<Text>(bar.transform, "CostBackground/txt_SkillCostValue");
            Child(bar.transform, "SkillCompleted");
            Child<Image>(bar.transform, "img_Skill");
            Child<Text>(bar.transform, "txt_SkillName");
            Child<Text>(bar.transform, "txt_SkillLevel");
            Child<Button>(bar.transform, "btn_StartLearningSkill");
            Child<Text>(bar.transform, "btn_StartLearningSkill/txt_UpgradeText");

            Wire(institute, Child(institute.Container.transform, "SkillRunningUpdateContainer").transform, "SkillRunningSpeedUpPanel", "txt_UpdateName", "img_SkillImage", "txt_SkillUpdateTimer");
            // Must follow the line above, which creates SkillRunningSpeedUpPanel; the speed-up
            // controls go beneath that panel.
            Wire(institute, institute.SkillRunningSpeedUpPanel.transform, "btn_ReduceSkillTime", "txt_SpeedUpTimer", "txt_SpeedUpValue", "txt_ReduceValue");
            institute.IntituteSubPageMenu = Child(institute.Container.transform, "IntituteSubPageMenu");
            institute.IntituteSubPages = Child(institute.Container.transform, "IntituteSubPages");
            for (int i = 0; i < InstitutePages.Length; i++)
            {
                Button menuItem = Child<Button>(institute.IntituteSubPageMenu.transform, "btn_" + InstitutePages[i]);
                GameObject page = Child(institute.IntituteSubPages.transform, "Page_" + InstitutePages[i]);
                // Only the first page starts active.
                page.SetActive(i == 0);
                // Reflection sets the window's SV_Container_<name> field to a same-named child of
                // the page; GetField returns null for an absent field, and SetValue then throws.
                institute.GetType().GetField("SV_Container_" + InstitutePages[i]).SetValue(institute, Child(page.transform, "SV_Container_" + InstitutePages[i]).transform);
                Text menuName = Child<Text>(menuItem.transform, "txt_Name");
                menuName.text = InstitutePages[i];
                // SubPageData is filled before Wire runs, so it must already hold a list here. For
                // index 1 this yields btn_Engine, Page_Engine, SV_Container_Engine and PageIndex
                // 1.
                institute.SubPageData.Add(new InstituteSubPageMenu { SubPageMenuItem = menuItem.gameObject, SubPage = page, txt_SubPageMenuItemName = menuName, PageIndex = i });
            }
        }
    }

    /// <summary>
    /// Builds one price-pack prefab: a clickable root named DiagnosticPricePack with an image, a
    /// count label and a cost label whose name is given by costText.
    /// </summary>
    static GameObject PricePack(string costText)
    {
        GameObject pack = Engine.MakePrefab(new GameObject("DiagnosticPricePack"));
        pack.AddComponent<Button>();
        Child<Text>(pack.transform, costText);
        Child<Image>(pack.transform, "img_DiagnosticScannerImage");
        Child<Text>(pack.transform, "txt_DiagnosticScannerCount");
        return pack;
    }

    /// <summary>
    /// Makes a prefab root with the given name, adds T to it, and wires T's empty references as
    /// children of that root.
    /// </summary>
    static T Prefab<T>(string name) where T : MonoBehaviour, new()
    {
        GameObject root = Engine.MakePrefab(new GameObject(name));
        T component = root.AddComponent<T>();
        Wire(component, root.transform);
        return component;
    }

    /// <summary>Gives every empty inspector reference of a component (or only the named ones) an object of its own, named after the field.</summary>
    static void Wire(Component component, Transform under, params string[] only)
    {
        // Only public instance fields are considered, and fields of types not handled below are
        // left as they are.
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Skipped: fields already set, prefab_ fields, and, when names are given, any field
            // not among them. Because && binds before ||, the last test never skips anything when
            // no names are given.
            if (f.GetValue(component) != null || f.Name.StartsWith("prefab_") || only.Length > 0 && !only.Contains(f.Name))
            {
                continue;
            }
            // Sprites and audio clips get a blank asset named after the field; a field called
            // icon, for example, gets an asset named icon.
            if (f.FieldType == typeof(Sprite) || f.FieldType == typeof(AudioClip))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(f.FieldType);
                asset.name = f.Name;
                f.SetValue(component, asset);
            }
            else if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.IsClass)
            {
                // The engine's serializer gives a serializable class field a default object.
                f.SetValue(component, Activator.CreateInstance(f.FieldType));
            }
            else if (f.FieldType == typeof(GameObject))
            {
                // A GameObject field gets a child of under with the field's name, reusing an
                // existing child of that name.
                f.SetValue(component, Child(under, f.Name));
            }
            else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform))
            {
                f.SetValue(component, Child(under, f.Name).transform);
            }
            else if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType))
            {
                // Component fields, UI ones included, get a new component of the field's type on a
                // child named after the field.
                Component c = Add(Child(under, f.Name), f.FieldType);
                if (c is Slider slider)
                {
                    // A slider gets a Fill child with an Image as its fill rect.
                    slider.fillRect = (RectTransform)Child<Image>(c.transform, "Fill").transform;
                }
                f.SetValue(component, c);
            }
        }
    }

    static Component Add(GameObject go, Type t)
    {
        // Calls the generic AddComponent<T> with a runtime type; looking it up by name expects
        // GameObject to have exactly one method called AddComponent.
        return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
    }

    static GameObject Child(Transform parent, string path)
    {
        // Walks the path one name at a time, reusing a child of that name or creating it. For
        // "Window/txt_Title" under Container, Window is made only if absent, then txt_Title under
        // it; the last object is returned.
        foreach (string name in path.Split('/'))
        {
            Transform existing = parent.Find(name);
            if (existing == null)
            {
                existing = new GameObject(name).transform;
                existing.SetParent(parent);
            }
            parent = existing;
        }
        return parent.gameObject;
    }

    static T Child<T>(Transform parent, string path) where T : Component, new()
    {
        // Adds a new T to the object at the path on every call, whether or not that object is new.
        return Child(parent, path).AddComponent<T>();
    }
}
