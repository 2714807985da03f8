/*
 * Int stores a number multiplied by a random key from 1 to 254 and divides it back out on read.
 * Every write draws a new key. IntList wraps a list of such values and creates the list on the
 * first Add.
 */
using UnityEngine;
using System.Collections.Generic;

public class Encription
{
    public struct Int
	{
        int key;
        ulong m_value;

        public Int(double _Value)
        {
            key = 0;
            m_value = 0;
            Self = _Value;
        }
        public double Self
        {
            get
            {
                // An unset key, a zero product, or a product that does not divide evenly by the
                // key reads as 0. The ulong cast truncates fractions, so writing 7.9 with key 3
                // stores 21 and reads back 7.
                if (key == 0 || m_value == 0 || m_value % (ulong)key > 0)
                    return 0;

                return (m_value / (ulong)key);
            }

            set
            {
                key = Random.Range(1, 255);
                m_value = ((ulong)value * (ulong)key);
            }
        }

        public override string ToString()
        {
            return Self.ToString();
        }
	}

    public struct IntList
    {
        List<Encription.Int> list;
        public List<Encription.Int> Self
        {
            get
            {
                return list;
            }

            set
            {
                list = value;
            }
        }

        public void Add(double value)
        {

            if (list == null)
                list = new List<Encription.Int>();

            Encription.Int _Value = new Encription.Int();
            _Value.Self = value;
            list.Add(_Value);
        }
        /// <summary>
        /// RemoveAt and Clear do nothing before the first Add, since Add is the only method here
        /// that creates the list.
        /// </summary>
        public void RemoveAt(int num)
        {
            if(list != null)
                list.RemoveAt(num);
        }

        public void Clear()
        {
            if (list != null)
                list.Clear();
        }

    }
}
