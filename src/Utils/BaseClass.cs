/*
 * Gives derived classes a readable ToString. It lists the runtime type's name, a dashed line and
 * one "--Name: value" line per public property, all read through reflection and wrapped in a
 * leading and a trailing newline.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace _5580_Signal_Conditioner.Utils
{
    public class BaseClass
    {
        public override string ToString()
        {
            return $"\n{string.Join(Environment.NewLine, OutputInfo(this))}\n";
        }

        private string[] OutputInfo(object obj)
        {
            // GetType returns the runtime type, so properties declared in derived classes are
            // listed too.
            var type = obj.GetType();
            List<string> oInfo = new List<string>() { type.Name, "-------" };

            var items = type.GetProperties();
            foreach (var x in items)
            {
                object value = x.GetValue(obj);

                oInfo.Add(string.Format("--{0}: {1}", x.Name, value));
            }
            return oInfo.ToArray();
        }
    }
}
