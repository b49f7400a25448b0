/*
 * Holds a named list of project strings that XmlSerializer writes under a Projects root, with each
 * list entry as a string element; a string is added only when no equal string is already present.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Xml;

namespace AnimationEditor
{
     [XmlRootAttribute("Projects")]
     public class AnimationEditorProject
    {
         [XmlElement]
         public string name;
         [XmlElement(typeof(string))]
         public ArrayList project = new ArrayList();

         public AnimationEditorProject()
        {

        }
         public AnimationEditorProject(string name)
        {
            this.name = name;
          
        }
         /// <summary>
         /// Returns false and leaves the list unchanged for a duplicate; the check is a linear scan
         /// over the list.
         /// </summary>
         public bool addPorject(string pro)
         {
             if (IsProjectExit(pro))
             {
                 return false;
             }
             else
             {
                 project.Add(pro);
                 return true;
             }
         }
         private bool IsProjectExit(string pro)
         {
             for (int i = 0; i < project.Count; i++)
             {
                 if (object.Equals(project[i], pro))
                     return true;
             }
             return false;
         }
         
    }

}
