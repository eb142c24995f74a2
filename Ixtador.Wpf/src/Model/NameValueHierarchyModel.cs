/*
 * Holds an editable tree of NameValueHierarchy nodes for WPF binding, together with the selected
 * node and the file the tree is saved to. Seven commands, created in initializeCommands by both
 * constructors, call private handlers that reshape the tree around SelectedHierarchy. Each handler
 * first finds the selected node's parent with GetParent, a search from the Hierarchy root, and
 * then edits that parent's Items, usually sorting by Order and calling Reorder afterwards. Static
 * Deserialize and instance Serialize share one static lock, and Deserialize(FileInfo) returns a
 * model built from GetDefault when the file does not exist. The save command writes to
 * StorageFile, which nothing in this class assigns, so a caller must set it first.
 */
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCore.Framework.Command;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;
using XmlSerializer = ValbeLia.IxtadorCore.Xml.XmlSerializer;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// Provides an editable name/value hierarchy with commands to modify and store it.
    /// </summary>
    public class NameValueHierarchyModel : BaseModel
    {
        /// <summary>
        /// Leaves Hierarchy null, so a deserializer or a caller has to assign the tree. The
        /// commands are still created, so bindings have targets from the start.
        /// </summary>
        public NameValueHierarchyModel()
        {
            initializeCommands();
        }
        /// <summary>
        /// Passing true fills Hierarchy from GetDefault. Deserialize(FileInfo) uses this form when
        /// the file is missing.
        /// </summary>
        public NameValueHierarchyModel(bool setDefaults)
        {
            initializeCommands();

            if (setDefaults)
            {
                Hierarchy = GetDefault();
            }
        }

        /// <summary>
        /// Gets or sets the file the hierarchy is saved to.
        /// </summary>
        [XmlIgnore]
        public FileInfo StorageFile
        {
            get
            {
                return storageFile;
            }
            set
            {
                // FileInfo is compared by reference here, so a new FileInfo for the same path
                // still counts as a change and raises the notification.
                if (storageFile == value) { return; }

                storageFile = value;
                RaisePropertyChanged("StorageFile");
            }
        }
        private FileInfo storageFile;

        /// <summary>
        /// Each command property is assigned once by initializeCommands. The private setter keeps
        /// code outside this class from replacing it.
        /// </summary>
        [XmlIgnore]
        public ICommand HierarchyAddCommand
        {
            get;
            private set;
        }
        [XmlIgnore]
        public ICommand HierarchyRemoveCommand
        {
            get;
            private set;
        }
        [XmlIgnore]
        public ICommand HierarchyMoveInCommand
        {
            get;
            private set;
        }
        [XmlIgnore]
        public ICommand HierarchyMoveOutCommand
        {
            get;
            private set;
        }
        [XmlIgnore]
        public ICommand HierarchyMoveUpCommand
        {
            get;
            private set;
        }
        [XmlIgnore]
        public ICommand HierarchyMoveDownCommand
        {
            get;
            private set;
        }
        [XmlIgnore]
        public ICommand HierarchySaveCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the currently selected node of the hierarchy.
        /// </summary>
        [XmlIgnore]
        public NameValueHierarchy SelectedHierarchy
        {
            get
            {
                return selectedHierarchy;
            }
            set
            {
                // Re-selecting the current node returns here, so it neither reorders nor notifies.
                // The handlers that assign the node that is already selected therefore have no
                // effect through this setter.
                if (selectedHierarchy == value) { return; }

                //Reorders the previous parent's items when the selection moves to another parent.
                {
                    // Selecting from nothing, or clearing the selection, skips the tidy-up because
                    // one side has no parent to compare.
                    if (value != null && selectedHierarchy != null)
                    {
                        // Both parents come from a full search starting at the root. A node no
                        // longer in the tree yields null, so after OnHierarchyRemove the removed
                        // node's old parent is not re-sorted here.
                        NameValueHierarchy nvhSelectedParent = GetParent(Hierarchy, selectedHierarchy);
                        NameValueHierarchy nvhParent = GetParent(Hierarchy, value);

                        // Parents are compared by reference. Moving between siblings leaves the
                        // list untouched, and only a switch to a node under a different parent
                        // sorts the old parent's Items by Order and calls Reorder.
                        if (nvhSelectedParent != null && nvhParent != null && nvhSelectedParent != nvhParent)
                        {
                            nvhSelectedParent.Items.Sort((x) => x.Order);
                            nvhSelectedParent.Reorder();
                        }
                    }
                }

                selectedHierarchy = value;
                RaisePropertyChanged("SelectedHierarchy");
            }
        }
        private NameValueHierarchy selectedHierarchy;

        /// <summary>
        /// Gets or sets the name/value hierarchy.
        /// </summary>
        public NameValueHierarchy Hierarchy
        {
            get
            {
                return hierarchy;
            }
            set
            {
                // Reference check. Replacing the tree does not touch SelectedHierarchy, so the
                // selection can still point into the old tree.
                if (hierarchy == value) { return; }

                hierarchy = value;
                RaisePropertyChanged("Hierarchy");
            }
        }
        private NameValueHierarchy hierarchy;

        /// <summary>
        /// Adds a child to the selected node, not a sibling beside it, and does nothing when
        /// nothing is selected. The new node is not selected afterwards.
        /// </summary>
        private void OnHierarchyAdd()
        {
            if (SelectedHierarchy != null)
            {
                NameValueHierarchy nvh = new NameValueHierarchy { Name = "New", DisplayName = null };

                // The node is appended first and then placed by the Order sort that follows, so
                // its final position depends on its Order value at this point.
                SelectedHierarchy.Items.Add(nvh);

                SelectedHierarchy.Items.Sort((x) => x.Order);
                SelectedHierarchy.Reorder();
            }
        }
        /// <summary>
        /// Removes the selected node from its parent's Items, re-sorts that parent, then moves the
        /// selection to a node that is still in the tree.
        /// </summary>
        private void OnHierarchyRemove()
        {
            if (SelectedHierarchy != null)
            {
                NameValueHierarchy nvh = SelectedHierarchy;
                // For the root, GetParent returns the root itself, so the root's own Items are
                // searched for it instead of a parent's.
                NameValueHierarchy nvhParent = GetParent(Hierarchy, nvh) as NameValueHierarchy;

                nvhParent.Items.Remove(nvh);

                nvhParent.Items.Sort((x) => x.Order);
                nvhParent.Reorder();

                // After removal the first remaining sibling is chosen. For example, removing B
                // from A, B, C selects A, and removing the only child selects the parent.
                if (nvhParent.Items.Count > 0)
                {
                    SelectedHierarchy = nvhParent.Items[0];
                }
                else
                {
                    SelectedHierarchy = nvhParent;
                }
            }
        }
        /// <summary>
        /// Moves the selected node to the end of its nearest earlier sibling's Items, one level
        /// deeper. No Order sort or Reorder follows, and the moved node stays selected.
        /// </summary>
        private void OnHierarchyMoveIn()
        {
            if (SelectedHierarchy != null)
            {
                NameValueHierarchy nvh = SelectedHierarchy;
                NameValueHierarchy nvhParent = GetParent(Hierarchy, nvh) as NameValueHierarchy;
                NameValueHierarchy nvhNewParent = null;

                // nvhNewParent is overwritten by every item that is not the selection, so when the
                // selection is reached it holds the sibling just before it. With A, B, C and B
                // selected, B becomes A's last child.
                for (int i = 0; i < nvhParent.Items.Count; i++)
                {
                    NameValueHierarchy nvhItem = nvhParent.Items[i];

                    if (nvhItem == nvh)
                    {
                        // With no earlier sibling, nvhNewParent is still null and the node stays
                        // where it is.
                        if (nvhNewParent != null)
                        {
                            // Removing inside the loop shifts later items down one place, so the
                            // item right after the moved node is skipped. This is harmless because
                            // the only later work is updating nvhNewParent.
                            nvhParent.Items.Remove(nvh);
                            nvhNewParent.Items.Add(nvh);
                        }
                    }
                    else
                    {
                        nvhNewParent = nvhItem;
                    }
                }
            }
        }
        /// <summary>
        /// Moves the selected node up one level, appending it to its grandparent's Items. No Order
        /// sort or Reorder follows.
        /// </summary>
        private void OnHierarchyMoveOut()
        {
            NameValueHierarchy nvh = SelectedHierarchy;
            // The root has no grandparent, and GetParent would report the root as its own parent,
            // so the root is excluded here.
            if (nvh == null || nvh == Hierarchy) { return; }
            NameValueHierarchy nvhParent = GetParent(Hierarchy, nvh) as NameValueHierarchy;
            // For a direct child of the root, both lookups return the root. The node is then
            // removed from and re-added to the root's Items, which only moves it to the end.
            NameValueHierarchy nvhNewParent = GetParent(Hierarchy, nvhParent) as NameValueHierarchy;

            nvhParent.Items.Remove(nvh);
            nvhNewParent.Items.Add(nvh);
        }
        /// <summary>
        /// Moves the selection one place earlier by trading Order with the sibling before it, then
        /// re-sorts. nvhNext holds the previous sibling despite its name.
        /// </summary>
        private void OnHierarchyMoveUp()
        {
            NameValueHierarchy nvh = SelectedHierarchy;
            if (nvh == null) { return; }
            NameValueHierarchy nvhParent = GetParent(Hierarchy, nvh) as NameValueHierarchy;
            NameValueHierarchy nvhNext = null;

            // Assumes neighbouring siblings' Orders differ by one. With A at 0, B at 1 and B
            // selected, A becomes 1 and B becomes 0, so they swap. With A at 0 and B at 5 they
            // become 1 and 4, and the list order does not change.
            for (int i = 0; i < nvhParent.Items.Count; i++)
            {
                NameValueHierarchy nvhItem = nvhParent.Items[i];

                if (nvhItem == nvh)
                {
                    if (nvhNext != null)
                    {
                        nvhNext.Order += 1;
                    }

                    // The first item, at Order 0, is not lowered, so Order does not go below zero.
                    if (nvh.Order > 0)
                    {
                        nvh.Order -= 1;
                    }

                    nvhParent.Items.Sort((x) => x.Order);
                    nvhParent.Reorder();
                    SelectedHierarchy = nvh;
                    break;
                }
                else
                {
                    nvhNext = nvhItem;
                }
            }
        }
        /// <summary>
        /// Mirrors OnHierarchyMoveUp. Here nvhNext is the sibling after the selection, and its
        /// Order is lowered while the selection's Order is raised.
        /// </summary>
        private void OnHierarchyMoveDown()
        {
            NameValueHierarchy nvh = SelectedHierarchy;
            if (nvh == null) { return; }
            NameValueHierarchy nvhParent = GetParent(Hierarchy, nvh) as NameValueHierarchy;
            NameValueHierarchy nvhNext = null;

            // With A at 0, B at 1, C at 2 and B selected, C becomes 1 and B becomes 2, and the
            // sort yields A, C, B.
            for (int i = 0; i < nvhParent.Items.Count; i++)
            {
                if (nvhParent.Items[i] == nvh)
                {
                    // For the last item there is no following sibling, so only its own Order is
                    // raised. That keeps it last.
                    if (i < nvhParent.Items.Count - 1)
                    {
                        nvhNext = nvhParent.Items[i + 1];
                    }

                    if (nvhNext != null)
                    {
                        nvhNext.Order -= 1;
                    }

                    // The selection's Order is raised when it is not below zero.
                    if (nvh.Order >= 0)
                    {
                        nvh.Order += 1;
                    }

                    nvhParent.Items.Sort((x) => x.Order);
                    nvhParent.Reorder();
                    SelectedHierarchy = nvh;

                    break;
                }
            }
        }

        /// <summary>
        /// Writes to StorageFile. When StorageFile is null, that null reaches Serialize(FileInfo)
        /// unchanged.
        /// </summary>
        private void OnHierarchySave()
        {
            Serialize(StorageFile);
        }

        /// <summary>
        /// Static, so one lock covers every Deserialize and Serialize overload of this model across
        /// all instances. The list class in the next file uses a separate lock.
        /// </summary>
        private static object _serializeLock = new object();
        /// <summary>
        /// Hands the directory itself to the core deserializer. Unlike the FileInfo overload, it
        /// makes no existence check and has no default fallback.
        /// </summary>
        public static NameValueHierarchyModel Deserialize(DirectoryInfo directory)
        {
            lock (_serializeLock)
            {
                // The as cast gives null when the deserializer returns something that is not this
                // model.
                return XmlDeserializer.ObjectFromFile(typeof(NameValueHierarchyModel), directory) as NameValueHierarchyModel;
            }
        }
        public static NameValueHierarchyModel Deserialize(FileInfo file)
        {
            lock (_serializeLock)
            {
                NameValueHierarchyModel model;

                // Only a missing file falls back to the default. An existing file whose content
                // does not deserialize to this type still yields null through the as cast.
                if (file.Exists)
                {
                    model = XmlDeserializer.ObjectFromFile(typeof(NameValueHierarchyModel), file) as NameValueHierarchyModel;
                }
                else
                {
                    // The default model is returned but not written to disk, so the file exists
                    // only after a save.
                    model = new NameValueHierarchyModel(true);
                }

                return model;
            }
        }

        /// <summary>
        /// Both Serialize overloads take the same static lock that Deserialize uses, so a save and
        /// a load through this class never run at the same time.
        /// </summary>
        public void Serialize(DirectoryInfo directory)
        {
            lock (_serializeLock)
            {
                XmlSerializer.ObjectToFile(this, directory);
            }
        }
        public void Serialize(FileInfo file)
        {
            lock (_serializeLock)
            {
                XmlSerializer.ObjectToFile(this, file);
            }
        }


        /// <summary>
        /// Depth-first search, by reference, for the node whose Items contain child. It returns
        /// null when child is not below parent, and returns parent itself when parent is child. For
        /// that reason the root acts as its own parent for every handler.
        /// </summary>
        private NameValueHierarchy GetParent(NameValueHierarchy parent, NameValueHierarchy child)
        {
            NameValueHierarchy value = null;

            if (parent == child)
            {
                value = parent;
            }
            else
            {
                foreach (NameValueHierarchy nvh in parent.Items)
                {
                    value = GetParent(nvh, child);

                    // A recursive call that returns child itself means child is a direct item of
                    // this node, so the result is replaced by this node. For root, A, B and
                    // GetParent(root, B), the call on A gets B back, turns it into A, and the root
                    // passes A up unchanged.
                    if (value == child)
                    {
                        value = parent;
                    }

                    // Any non-null result, whether the parent or a deeper match, ends the search,
                    // so later branches are not visited.
                    if (value != null)
                    {
                        break;
                    }
                }
            }

            return value;
        }
        /// <summary>
        /// Pre-order depth-first search with an ordinal, case-sensitive string comparison, and the
        /// first match wins. Names repeat in the default tree, so FindByName(root,
        /// "TestDefinitions") returns the node under AirDiagnostic, the first branch.
        /// </summary>
        public NameValueHierarchy FindByName(NameValueHierarchy parent, string name)
        {
            NameValueHierarchy value = null;

            if (parent.Name == name)
            {
                value = parent;
            }
            else
            {
                foreach (NameValueHierarchy nvh in parent.Items)
                {
                    value = FindByName(nvh, name);

                    if (value != null)
                    {
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Builds a new tree on every call, so changing one result does not affect later defaults.
        /// No Order values are set here, so every node keeps whatever Order a new
        /// NameValueHierarchy starts with.
        /// </summary>
        public NameValueHierarchy GetDefault()
        {
            return new NameValueHierarchy
            {
                Name = "Root",
                Items = new NameValueHierarchyList
                {
                    new NameValueHierarchy
                    {
                        // Diagnostic and screening branches hold leaves that carry only a Name and
                        // no Value.
                        Name = "AirDiagnostic",
                        Items = new NameValueHierarchyList
                        {
                            new NameValueHierarchy
                            {
                                Name = "TestDefinitions",
                                Items = new NameValueHierarchyList
                                {
                                    new NameValueHierarchy
                                    {
                                        Name = "Octave",
                                        Items = new NameValueHierarchyList
                                        {
                                            new NameValueHierarchy
                                            {
                                                Name = "250 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "500 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "1000 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "2000 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "4000 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "8000 Hz",
                                            },
                                        },
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "Interoctave",
                                        Items = new NameValueHierarchyList
                                        {
                                            new NameValueHierarchy
                                            {
                                                Name = "750 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "1500 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "3000 Hz",
                                            },
                                            new NameValueHierarchy
                                            {
                                                Name = "6000 Hz",
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    },
                    new NameValueHierarchy
                    {
                        Name = "Screening",
                        Items = new NameValueHierarchyList
                        {
                            new NameValueHierarchy
                            {
                                Name = "TestDefinitions",
                                Items = new NameValueHierarchyList
                                {
                                    new NameValueHierarchy
                                    {
                                        Name = "500 Hz",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "1000 Hz",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "2000 Hz",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "4000 Hz",
                                    },
                                },
                            },
                        },
                    },
                    new NameValueHierarchy
                    {
                        Name = "BoneDiagnostic",
                        Items = new NameValueHierarchyList
                        {
                            new NameValueHierarchy
                            {
                                Name = "TestDefinitions",
                                Items = new NameValueHierarchyList
                                {
                                    new NameValueHierarchy
                                    {
                                        Name = "500 Hz",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "1000 Hz",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "2000 Hz",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "4000 Hz",
                                    },
                                },
                            },
                        },
                    },
                    new NameValueHierarchy
                    {
                        Name = "Speech",
                        Items = new NameValueHierarchyList
                        {
                            new NameValueHierarchy
                            {
                                // Values in this list mix boxed strings, booleans and integers, so
                                // code reading them must check the runtime type before using a
                                // value.
                                Name = "TestProperties",
                                Items = new NameValueHierarchyList
                                {
                                    new NameValueHierarchy
                                    {
                                        Name = "WrtSource",
                                        Value = "PDA",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "WrtEnabled",
                                        Value = true,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "Masker",
                                        Value = 20,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "Graphics",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "Instructions",
                                        Value = false,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "Spondee",
                                        Value = "b",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "PTAleft",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "PTAright",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "List",
                                        Value = "spondee",
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "SIIIndexLeft",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "SIIIndexRight",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "SIILevLeft",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "SIILevRight",
                                        Value = 0,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "Fixed",
                                        Value = 50,
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "EarTest",
                                        Items = new NameValueHierarchyList
                                        {
                                            new NameValueHierarchy
                                            {
                                                // The two EarTest nodes have the same name and
                                                // differ only in their Side and TestIndex values.
                                                // FindByName from the root would find the first one.
                                                Name = "TestProperties",
                                                Items = new NameValueHierarchyList
                                                {
                                                    new NameValueHierarchy
                                                    {
                                                        Name = "LevelVal",
                                                        Value = 0,
                                                    },
                                                    new NameValueHierarchy
                                                    {
                                                        Name = "Side",
                                                        Value = "r",
                                                    },
                                                    new NameValueHierarchy
                                                    {
                                                        Name = "TestIndex",
                                                        Value = 1,
                                                    },
                                                },
                                            },
                                        },
                                    },
                                    new NameValueHierarchy
                                    {
                                        Name = "EarTest",
                                        Items = new NameValueHierarchyList
                                        {
                                            new NameValueHierarchy
                                            {
                                                Name = "TestProperties",
                                                Items = new NameValueHierarchyList
                                                {
                                                    new NameValueHierarchy
                                                    {
                                                        Name = "LevelVal",
                                                        Value = 0,
                                                    },
                                                    new NameValueHierarchy
                                                    {
                                                        Name = "Side",
                                                        Value = "l",
                                                    },
                                                    new NameValueHierarchy
                                                    {
                                                        Name = "TestIndex",
                                                        Value = 2,
                                                    },
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    },
                    new NameValueHierarchy
                    {
                        Name = "Intensity",
                        Items = new NameValueHierarchyList
                        {
                            new NameValueHierarchy
                            {
                                // Here the Name is display text and the Value is the matching
                                // number as an int.
                                Name = "20 dB HL",
                                Value = 20,
                            },
                            new NameValueHierarchy
                            {
                                Name = "25 dB HL",
                                Value = 25,
                            },
                        },
                    },
                    new NameValueHierarchy
                    {
                        Name = "PassCriteria",
                        Items = new NameValueHierarchyList
                        {
                            new NameValueHierarchy
                            {
                                // Name is the number written as text, and Value is the same number
                                // as an int.
                                Name = "2",
                                Value = 2,
                            },
                            new NameValueHierarchy
                            {
                                Name = "3",
                                Value = 3,
                            },
                            new NameValueHierarchy
                            {
                                Name = "4",
                                Value = 4,
                            },
                        },
                    },
                },
            };
        }

        /// <summary>
        /// Called by both constructors before anything else. Each handler takes no parameter, so a
        /// command parameter sent from a binding is not passed to it.
        /// </summary>
        private void initializeCommands()
        {
            HierarchyAddCommand = new DelegateCommand(OnHierarchyAdd);
            HierarchyRemoveCommand = new DelegateCommand(OnHierarchyRemove);
            HierarchyMoveInCommand = new DelegateCommand(OnHierarchyMoveIn);
            HierarchyMoveOutCommand = new DelegateCommand(OnHierarchyMoveOut);
            HierarchyMoveUpCommand = new DelegateCommand(OnHierarchyMoveUp);
            HierarchyMoveDownCommand = new DelegateCommand(OnHierarchyMoveDown);
            HierarchySaveCommand = new DelegateCommand(OnHierarchySave);
        }
    }
}
