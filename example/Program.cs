/*
 * Runs the game without a screen, driven by text commands from the console. Main builds the scene
 * once through Scene.Build, prints a first status line, then hands each non-blank input line to
 * Run. Run sets simulated input (keys, buttons, axes), moves the player or calls UI methods,
 * advances the Engine by one or more frames, and returns Status. Status reads the player, HUD,
 * inventory, minimap and overlays into one line and keeps that snapshot in lastFields, so each
 * line also names the fields that changed since the previous call. Look, Click and ShowBlock carry
 * out the aiming, on-screen button and block inspection commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Braroria;
using Braroria.Screens;
using Objects;
using Index = Braroria.Index;

namespace Example
{
    /// <summary>
    /// The start: builds the scene, then turns each line a player types into input and frames,
    /// printing one status line of what the screen shows after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scene.Build();
            Console.WriteLine(Status());
            string line;
            // ReadLine gives null at the end of input, which ends the loop and reaches
            // Engine.Quit. Blank lines are skipped and advance no frame.
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                // The command runs before its echo is written, so the echoed line and its result
                // are always printed together as a pair.
                string result = Run(line);
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(result);
                // Run has already called Engine.Quit for "quit", so returning here skips the
                // second Engine.Quit after the loop.
                if (line.Trim() == "quit")
                    return;
            }
            Engine.Quit();
        }

        /// <summary>
        /// The fields of the last Status call, by field name, against which the next call finds its
        /// changes. It starts empty, so the first status line lists no changes.
        /// </summary>
        static Dictionary<string, string> lastFields = new Dictionary<string, string>();

        /// <summary>
        /// Carries out one command line and returns the status line (or what `block` shows).
        /// </summary>
        public static string Run(string line)
        {
            // Empty entries are dropped, so extra spaces between words do no harm. F(i) reads word
            // i with the invariant culture, so "0.5" parses the same under any locale; a missing
            // word throws.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "frames":
                    Engine.Frames(int.Parse(words[1]));
                    break;
                case "wait":
                    Engine.RunFor(F(1));
                    break;
                // The key is down for exactly one frame and up on the next, so one "key" command
                // is a two-frame press and release. The key name is matched without regard to
                // case.
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    Input.SetKey(key, true);
                    Engine.Frame();
                    Input.SetKey(key, false);
                    Engine.Frame();
                    break;
                case "press":
                    Input.SetButton(words[1], true);
                    Engine.Frame();
                    Input.SetButton(words[1], false);
                    Engine.Frame();
                    break;
                // The button is held for words[2] seconds of simulated time, and then one more
                // frame runs with it released.
                case "hold":
                    Input.SetButton(words[1], true);
                    Engine.RunFor(F(2));
                    Input.SetButton(words[1], false);
                    Engine.Frame();
                    break;
                // Axis names can hold spaces, so every word between the command and the last is
                // joined back into the name, and the last word is the value. For example, "axis
                // Mouse X 2" sets "Mouse X" to 2 for one frame. The reset to 0 runs no frame of
                // its own.
                case "axis":
                    string axis = string.Join(" ", words, 1, words.Length - 2);
                    Input.SetAxis(axis, F(words.Length - 1));
                    Engine.Frame();
                    Input.SetAxis(axis, 0);
                    break;
                // Sets the transform directly rather than walking, then runs one frame with the
                // player at its new place.
                case "move":
                    Scene.player.transform.position = new Vector3(F(1), F(2), F(3));
                    Engine.Frame();
                    break;
                case "look":
                    Look(new Vector3(F(1), F(2), F(3)));
                    break;
                case "select":
                    HUDScreen.Instance.Select(int.Parse(words[1]));
                    Engine.Frame();
                    break;
                case "click":
                    // An optional fourth word is passed as the single argument of the method.
                    // Object names write spaces as underscores, because the command line is split
                    // on spaces.
                    Click(words[1], words[2], words.Length > 3 ? words[3] : null);
                    Engine.Frame();
                    break;
                case "block":
                    // This is the only command that returns its own text. It runs no frame and
                    // does not touch lastFields.
                    return ShowBlock(new Index(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3])));
                case "quit":
                    Engine.Quit();
                    break;
                default:
                    // Unknown commands run no frame and leave lastFields as it was.
                    return "unknown command: " + words[0];
            }
            return Status();
        }

        /// <summary>
        /// Turns the player and tilts the camera toward a point through the mouse axes, as aiming
        /// with the mouse would.
        /// </summary>
        static void Look(Vector3 target)
        {
            // Yaw comes from the horizontal direction (Atan2 of x over z, so 0° faces +z). Pitch
            // comes from the height over the horizontal distance, with up positive.
            Vector3 direction = target - Scene.camera.transform.position;
            float yaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            float pitch = Mathf.Atan2(direction.y, new Vector2(direction.x, direction.z).magnitude) * Mathf.Rad2Deg;
            // localEulerAngles.x lies in [0, 360) and grows when looking down. Negating it and
            // adding 360 below -180 gives a signed pitch. For example, x = 350 gives -350, then
            // +10 (10° up), and x = 20 gives -20.
            float currentPitch = -Scene.camera.transform.localEulerAngles.x;
            if (currentPitch < -180)
                currentPitch += 360;
            // Scene.BuildPlayer adds the X look to the player before the Y look on its camera
            // child, so the first one found turns yaw and the second turns pitch.
            ZalmeRa.MouseLook[] looks = Scene.player.GetComponentsInChildren<ZalmeRa.MouseLook>();
            float yawChange = DeltaAngle(Scene.player.transform.eulerAngles.y, yaw);
            // Each axis value is the wanted angle divided by that look's sensitivity. For example,
            // a 30° turn with sensitivityX 15 sets Mouse X to 2 for the one frame.
            Input.SetAxis("Mouse X", yawChange / looks[0].sensitivityX);
            Input.SetAxis("Mouse Y", (pitch - currentPitch) / looks[1].sensitivityY);
            Engine.Frame();
            // The axes go back to 0 after the frame, so later frames do not keep turning.
            Input.SetAxis("Mouse X", 0);
            Input.SetAxis("Mouse Y", 0);
        }

        /// <summary>
        /// Presses an on-screen button: a method of a behaviour on the named object.
        /// </summary>
        static void Click(string objectName, string method, string argument)
        {
            // Underscores stand for spaces in the object name. GameObject.Find returns only active
            // objects, so an inactive screen counts as not found.
            GameObject target = GameObject.Find(objectName.Replace('_', ' '));
            if (target == null)
                throw new ArgumentException("no active object " + objectName);
            // Behaviours are tried in component order. On each one, public and non-public instance
            // methods are searched for the name with zero parameters (no argument) or one (with an
            // argument). The first match is invoked and the search stops there.
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo info = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
                if (info != null)
                {
                    // The text argument is converted to the parameter's type with the invariant
                    // culture, for example "3" to an int. Types that Convert.ChangeType cannot
                    // reach throw.
                    object[] parameters = argument == null ? null : new object[] { Convert.ChangeType(argument, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                    info.Invoke(behaviour, parameters);
                    return;
                }
            }
            // Reached only when no behaviour on the object has a method with that name and
            // parameter count.
            throw new ArgumentException("no method " + method + " on " + objectName);
        }

        /// <summary>
        /// Describes the block at a world index by turning it into coordinates local to its chunk.
        /// The text gives type, facing and state, any non-zero offset, and the water height for
        /// water blocks.
        /// </summary>
        public static string ShowBlock(Index world)
        {
            Chunk chunk = ChunkManager.Instance.GetChunkAtWorld(world);
            if (chunk == null)
                return "block " + world + ": not loaded";
            // Local coordinates are the world index minus the chunk's indexX, indexY and indexZ
            // origin. For example, world 20 in a chunk at 16 is local 4.
            BlockInfo info = new BlockInfo(world.X - chunk.indexX, world.Y - chunk.indexY, world.Z - chunk.indexZ, chunk, true);
            // offsetsAndScale is indexed by the flat block index that Chunk.ConvertBlockIndex
            // makes from the same local coordinates.
            Vector4 offset = chunk.offsetsAndScale[Chunk.ConvertBlockIndex(info.index.X, info.index.Y, info.index.Z)];
            string text = "block " + world + ": " + info.GetBlockType() + " facing " + info.GetDirection() + " state " + info.GetState();
            if (offset != Vector4.zero)
                text += " offset " + offset;
            if (info.GetBlock().eventType == BlockEventType.Water)
                text += " water height " + WaterManager.Instance.GetWaterHeight(world.X, world.Z).ToString("0.###", CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>
        /// Block items are named by their block type and all other items by their item type: an
        /// OakChest block prints "OakChest", a bucket prints "Bucket".
        /// </summary>
        static string ItemName(ItemData item)
        {
            return item.type == Enums.ItemType.Block ? item.blockType.ToString() : item.type.ToString();
        }

        /// <summary>
        /// One line of what the screen shows, then what changed since the last line.
        /// </summary>
        public static string Status()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Index's text separates the coordinates with underscores, which are shown as spaces
            // here and in "looking at".
            fields["pos"] = new Index(Scene.player.transform.position).ToString().Replace('_', ' ');
            Renderer box = CameraEventsSender.Instance.selectedBlockMesh;
            // An enabled selection box marks a targeted block, and the box's position gives its
            // index. "?" stands in when that index falls in no loaded chunk.
            if (box.enabled)
            {
                Index selected = new Index(box.transform.position);
                Chunk chunk = ChunkManager.Instance.GetChunkAtWorld(selected);
                fields["looking at"] = (chunk == null ? "?" : chunk.GetBlockType(selected.X - chunk.indexX, selected.Y - chunk.indexY, selected.Z - chunk.indexZ).ToString()) + " " + selected.ToString().Replace('_', ' ');
            }
            else
                fields["looking at"] = "none";
            fields["screen"] = UIManager.Instance.state.ToString();
            ItemData held = HUDScreen.Instance.GetCurrentItem();
            fields["held"] = held == null ? "nothing" : ItemName(held) + " x" + held.count;
            fields["inventory"] = string.Join(", ", ItemDatabase.Instance.inventory.Where(i => i != null).Select(i => ItemName(i) + " x" + i.count));
            fields["swimming"] = Scene.player.motor.isSwimming ? "yes" : "no";
            fields["climbing"] = Scene.player.motor.isClimbing ? "yes" : "no";
            fields["water overlay"] = UIManager.Instance.waterOverlay.gameObject.activeSelf ? "on" : "off";
            fields["cross-hair"] = UIManager.Instance.crossHair.gameObject.activeSelf ? "on" : "off";
            fields["loading"] = UIManager.Instance.loadingWorldOverlay.gameObject.activeSelf ? "on" : "off";
            fields["cursor"] = Cursor.lockState.ToString();
            // Pitch is printed as -DeltaAngle(0, x), so up is positive. For example, x = 350 gives
            // DeltaAngle 170 - 180 = -10, shown as pitch 10.
            fields["camera"] = "yaw " + Mathf.RoundToInt(Scene.player.transform.eulerAngles.y) + " pitch " + Mathf.RoundToInt(-DeltaAngle(0, Scene.camera.transform.localEulerAngles.x));
            // Counts read from the ad component on the canvas.
            fields["ads"] = "interstitial " + UIManager.Instance.appodeal.interstitialCount + " banner " + UIManager.Instance.appodeal.bannerCount;
            // This field exists only while the inventory screen is active. Its appearing or
            // vanishing is never listed as a change, since both snapshots must hold a key for it
            // to count.
            if (InventoryScreen.Instance.gameObject.activeSelf)
            {
                int tabs = InventoryScreen.Instance.tabElements.Count(t => t.gameObject.activeSelf);
                int headings = InventoryScreen.Instance.itemGroupsLayout.GetComponentsInChildren<HUD.InventoryGroupHeading>().Length;
                int slots = InventoryScreen.Instance.itemGroupsLayout.GetComponentsInChildren<HUD.DropGridItem>().Length;
                int icons = InventoryScreen.Instance.inventoryItems.Count(i => i != null && i.gameObject.activeSelf);
                fields["inventory screen"] = tabs + " tabs, " + slots + " slots, " + icons + " icons, " + headings + " headings";
            }
            Sprite map = MiniMap.Instance.mapImage.sprite;
            // The centre pixel of the minimap's texture, as three two-decimal channels.
            fields["map"] = map == null ? "none" : map.texture.width + "x" + map.texture.height + " centre " + ColourText(map.texture.GetPixel(map.texture.width / 2, map.texture.height / 2));
            fields["time"] = Time.time.ToString("0.0", CultureInfo.InvariantCulture);

            string status = string.Join(" | ", fields.Select(f => f.Key + ": " + f.Value));
            // "time" is left out because it differs on every call. Only keys present in both this
            // and the previous snapshot are compared.
            List<string> changed = fields.Keys.Where(k => k != "time" && lastFields.ContainsKey(k) && lastFields[k] != fields[k]).ToList();
            // The new snapshot replaces the old one, so changes are always against the immediately
            // preceding Status call.
            lastFields = fields;
            return status + (changed.Count > 0 ? " | changed: " + string.Join(", ", changed) : "");
        }

        static float DeltaAngle(float from, float to)
        {
            // Wraps the signed difference into [-180, 180). The +540 keeps the second %
            // non-negative, since C# % keeps the dividend's sign. For example, from 350 to 10:
            // -340 + 540 = 200, 200 % 360 - 180 = 20.
            return ((to - from) % 360 + 540) % 360 - 180;
        }

        static string ColourText(Color colour)
        {
            // Alpha is left out; only r, g and b are printed, each to two decimals.
            return "(" + colour.r.ToString("0.00", CultureInfo.InvariantCulture) + ", " + colour.g.ToString("0.00", CultureInfo.InvariantCulture) + ", " + colour.b.ToString("0.00", CultureInfo.InvariantCulture) + ")";
        }
    }
}
