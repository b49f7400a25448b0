/*
 * Keeps one shared set of XAnimation objects keyed by name, created lazily by getInstance.
 * readAnimationFromXml empties the set and loads one XML file per project entry, while writeXmlAll
 * saves every entry back as key.xml under the project's xml folder. initTreeView lists the current
 * entries as tree nodes. add and remove return false without changing anything when the name is
 * already present or absent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace AnimationEditor
{
    public class XAnimationMrg
    {
        public Dictionary<string, XAnimation> animations = new Dictionary<string, XAnimation>();
        /// <summary>
        /// Private, so other code reaches the manager only through getInstance.
        /// </summary>
        XAnimationMrg() { }
        public static XAnimationMrg instance = null;
        public bool add(string name, XAnimation animation)
        {
            if (animations.ContainsKey(name)) return false;
            animations.Add(name, animation);
            return true;
        }

        public bool remove(string name)
        {
            if (!animations.ContainsKey(name)) return false;
            animations.Remove(name);
            return true;
        }

        public void writeXmlAll()
        {
            // Files go to workDir/projectName/xml, where readAnimationFromXml reads them.
            string path = Path.Combine(MDI.workDir, MDI.projectName + "\\xml");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            foreach (KeyValuePair<string, XAnimation> item in animations)
            {
                // The dictionary key becomes the file name; UTF8Encoding(false) writes no byte
                // order mark.
                XmlTextWriter write = new XmlTextWriter(path + "\\" + item.Key + ".xml", new System.Text.UTF8Encoding(false));
                
                try
                {
                    write.Formatting = Formatting.Indented;
                    item.Value.writeXml(write);
                }
                catch (Exception e)
                {
                    // A failure is shown to the user and the loop goes on to the next animation.
                    MessageBox.Show(e.ToString());
                    write.Close();
                }
                finally
                {
                    write.Close();
                }
            }
        }

        public void readAnimationFromXml(AnimationEditorProject pro)
        {
            // Existing entries are dropped first, so if Load or readXml throws part-way, only the
            // files read before it remain.
            animations.Clear();
            for (int i = 0; i < pro.project.Count; i++)
			{
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                string xmlpath = Path.Combine(MDI.workDir, pro.name, "xml");
                string filedir = (pro.project[i] as string) + ".xml";
                string file = Path.Combine(xmlpath, filedir);
                xml.Load(file);
                XmlElement xmlele=xml.SelectSingleNode(XGData.Tag_Animation) as XmlElement;
                XAnimation animation = new XAnimation();
                animation.readXml(xmlele);
                // Entries are keyed by the name read from the file, not by the file name; a
                // repeated name makes Add throw.
                animations.Add(animation.name, animation);
			}
        }

        public void initTreeView(TreeNode tn)
        {
            foreach (KeyValuePair<string, XAnimation> item in animations)
            {                
                TreeNode title = new TreeNode();
                // Each node shows the key as its text and carries the XAnimation in Tag.
                title.Text=item.Key;
                title.Tag=item.Value;
                tn.Nodes.Add(title);
            }        
        }

        public static XAnimationMrg getInstance()
        {
            if (instance == null)
            {
                instance = new XAnimationMrg();
            }
            return instance;
        }        
    }
}
