/*
 * Holds the program-wide window layout and language settings, and adapts configuration objects for
 * component-model consumers. ConfigGlobal is a lazily created singleton read from config.xml in
 * App.PathBin, and Serialize writes it back to the same file. ConfigWrapper exposes a filtered set
 * of an object's properties through ICustomTypeDescriptor and wraps each kept property in a
 * ConfigDescriptor. Each ConfigDescriptor forwards reads and writes to the wrapped object,
 * supplies localized text, and applies user-level and default-value rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
   public sealed class ConfigGlobal
   {
      private static readonly string _configFile = Path.Combine(App.PathBin, "config.xml");

      /// <summary>
      /// Runs on first access to Instance, and Lazy makes it run only once. A missing file or a
      /// null deserialization result yields a fresh default instance.
      /// </summary>
      private static readonly Lazy<ConfigGlobal> _instance = new Lazy<ConfigGlobal>(() =>
      {
         if (File.Exists(_configFile))
         {
            var c = (ConfigGlobal)App.Deserialize(_configFile, typeof(ConfigGlobal));

            if (c != null)
               return c;
         }

         return new ConfigGlobal();
      });

      /// <summary>
      /// Private, so Instance is the only way other code obtains the settings.
      /// </summary>
      private ConfigGlobal()
      {
      }

      public int FormProfileNewX;
      public int FormProfileNewY;
      public int FormProfileNewW;
      public int FormProfileNewH;
      public bool FormProfileNewM;

      public int FormStandardsX;
      public int FormStandardsY;
      public int FormStandardsW;
      public int FormStandardsH;
      public bool FormStandardsM;

      public int PopupErrorW;
      public int PopupErrorH;

      public int PopupPasswordW;
      public int PopupPasswordH;

      public int PopupPasswordNewW;
      public int PopupPasswordNewH;

      public static ConfigGlobal Instance
      {
         get { return _instance.Value; }
      }

      public string Language = "#";

      public FormProfileManager.FormState FormProfileManagerState = new FormProfileManager.FormState();

      /// <summary>
      /// Writes the shared instance rather than this one; the two are the same object whenever this
      /// was reached through Instance.
      /// </summary>
      public void Serialize()
      {
         App.Serialize(_configFile, Instance);
      }
   }

   /// <summary>
   /// Descriptor calls receive the wrapper as their component, and ConfigDescriptor unwraps it
   /// through Unwrap before touching the real object.
   /// </summary>
   public class ConfigWrapper : ICustomTypeDescriptor
   {
      private object _original;

      public object Unwrap
      {
         get
         {
            return _original;
         }
      }

      private PropertyDescriptorCollection _collection = new PropertyDescriptorCollection(null);

      public ConfigWrapper(object obj)
      {
         _original = obj;

         // A property is kept unless an attribute implementing Common.IHide reports Hide as true,
         // or a non-public instance bool property named after it plus "Hide" returns true.
         // Example: Flow is dropped when FlowHide is true. These checks run once here, so later
         // changes to FlowHide do not alter the list.
         foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(obj))
         {
            bool hide = true;

            foreach (Attribute a in p.Attributes)
               if ((a is Common.IHide) && (a as Common.IHide).Hide)
               {
                  hide = false;
                  break;
               }

            PropertyInfo property = obj.GetType().GetProperty(p.Name + "Hide", BindingFlags.Instance | BindingFlags.NonPublic);

            if (property != null && (bool)property.GetValue(obj, null))
               hide = false;

            if (hide)
               _collection.Add(new ConfigDescriptor(p));
         }
      }

      #region ICustomTypeDescriptor Members

      public TypeConverter GetConverter()
      {
         return null;
      }

      public EventDescriptorCollection GetEvents(Attribute[] attributes)
      {
         return new EventDescriptorCollection(null);
      }

      EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
      {
         return new EventDescriptorCollection(null);
      }

      public string GetComponentName()
      {
         return null;
      }

      /// <summary>
      /// Returns the wrapper so that descriptors get it as the component and unwrap it themselves.
      /// </summary>
      public object GetPropertyOwner(PropertyDescriptor pd)
      {
         return this;
      }

      public AttributeCollection GetAttributes()
      {
         return new AttributeCollection(null);
      }

      /// <summary>
      /// The attribute filter is ignored, and the collection built in the constructor is returned
      /// as it is.
      /// </summary>
      public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
      {
         return _collection;
      }

      PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
      {
         return _collection;
      }

      public object GetEditor(Type editorBaseType)
      {
         return null;
      }

      public PropertyDescriptor GetDefaultProperty()
      {
         return null;
      }

      public EventDescriptor GetDefaultEvent()
      {
         return null;
      }

      public string GetClassName()
      {
         return null;
      }
      #endregion
   }

   public class ConfigDescriptor : PropertyDescriptor
   {
      private PropertyDescriptor _property;
      private bool _reset = false;
      private object _default;
      private bool _admin = false;

      private AttributeCollection _attribute;

      /// <summary>
      /// Scans the attributes once. DefaultAttribute enables a custom reset value and
      /// AdminAttribute marks the property admin-only. An EditorAttribute is dropped when
      /// IsReadOnly is already true for the current user level, so no editor is offered.
      /// </summary>
      public ConfigDescriptor(PropertyDescriptor property)
         : base(property)
      {
         _property = property;

         System.Attribute remove = null;

         foreach (System.Attribute a in base.Attributes)
         {
            if (a is DefaultAttribute)
            {
               _reset = true;
               _default = (a as DefaultAttribute).Default;
            }

            if (a is AdminAttribute)
               _admin = true;

            if (a is EditorAttribute)
               remove = a;
         }

         ArrayList r = new ArrayList(base.Attributes);

         if (remove != null && IsReadOnly)
            r.Remove(remove);

         _attribute = new AttributeCollection((Attribute[])r.ToArray(typeof(Attribute)));
      }

      public override AttributeCollection Attributes
      {
         get
         {
            return _attribute;
         }
      }

      public override string Category
      {
         get
         {
            // Category and display name are looked up as localized strings from Msg.
            return Msg.GetValue(typeof(Msg.Config.Category), _property.Category);
         }
      }

      public override string DisplayName
      {
         get
         {
            return Msg.GetValue(typeof(Msg.Config), _property.DisplayName);
         }
      }

      public override string Description
      {
         get
         {
            // Builds the help text in order. It starts with the property name in brackets for
            // Administrator level and above, then the localized "<Name>Help" text, then notes for
            // admin-only and restart attributes, and last the default value.
            bool admin = false;
            bool restart = false;
            bool reset = false;
            object def = "";
            bool conv = false;
            string convname = "";


            foreach (Attribute a in _property.Attributes)
            {
               if (a is AdminAttribute)
                  admin = true;

               if (a is RestartAttribute)
                  restart = true;

               if (a is DefaultAttribute)
               {
                  reset = true;
                  def = (a as DefaultAttribute).Default;
               }

               if (a is TypeConverterAttribute)
               {
                  conv = true;
                  convname = (a as TypeConverterAttribute).ConverterTypeName;
               }
            }

            string description = "";

            if (App.UserLevel >= (int)UserType.Administrator)
               description += "(" + _property.Name + ") ";

            description += Msg.GetValue(typeof(Msg.Config), _property.Name + "Help");

            if (admin)
               description += " " + Msg.Config.Description.Admin;

            if (restart)
               description += " " + Msg.Config.Description.Restart;

            if (reset)
            {
               description += " " + Msg.Config.Description.Default + " ";

               // With a type converter, the default is shown converted to a string. For
               // ConverterIntTime the raw value follows in brackets.
               if (conv)
               {
                  // The converter is created from its type name, so it needs a parameterless
                  // constructor.
                  TypeConverter converter = (TypeConverter)Activator.CreateInstance(Type.GetType(convname));

                  description += converter.ConvertTo(def, typeof(string));

                  if (converter is ConverterIntTime)
                     description += " (" + def.ToString() + ")";
               }
               else
                  description += def.ToString();
            }

            return description;
         }
      }

      public override Type ComponentType
      {
         get
         {
            return _property.ComponentType;
         }
      }

      public override bool IsReadOnly
      {
         get
         {
            // Admin-only properties become read-only below PowerUser level.
            return _admin && App.UserLevel < (int)UserType.PowerUser;
         }
      }

      public override Type PropertyType
      {
         get
         {
            return _property.PropertyType;
         }
      }

      public override bool CanResetValue(object component)
      {
         // With a DefaultAttribute, reset is allowed unless the property is admin-only and the
         // user is below PowerUser. Otherwise the wrapped descriptor decides for the unwrapped
         // object.
         if (_reset)
            return !_admin || App.UserLevel >= (int)UserType.PowerUser;
         else
            return _property.CanResetValue((component as ConfigWrapper).Unwrap);
      }

      public override object GetValue(object component)
      {
         return _property.GetValue((component as ConfigWrapper).Unwrap);
      }

      public override void ResetValue(object component)
      {
         // Goes through SetValue so the stored default reaches the unwrapped object.
         if (_reset)
            SetValue(component, _default);
         else
            _property.ResetValue((component as ConfigWrapper).Unwrap);
      }

      public override void SetValue(object component, object value)
      {
         _property.SetValue((component as ConfigWrapper).Unwrap, value);
      }

      public override bool ShouldSerializeValue(object component)
      {
         // With a default, the value is reported for serialization only when Equals says it
         // differs from that default.
         if (_reset)
            return !GetValue(component).Equals(_default);
         else
            return _property.ShouldSerializeValue((component as ConfigWrapper).Unwrap);
      }
   }
}
