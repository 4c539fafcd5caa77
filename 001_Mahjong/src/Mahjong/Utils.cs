using System;
using System.Collections.Generic;
using System.Text;

namespace Mahjong
{
    /// <summary>
    /// Основнанный на коллекциях класс с разными доп. функциями
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Встроенный класс генератора случайных чисел. Создается только один раз. Для его пересоздания необходимо присвоить null тут же или любой переменной
        /// </summary>
        private static Random randomValue;
        /// <summary>
        /// The generator is created lazily on first use and shared by every method; setting null
        /// forces a fresh one on the next read, and setting a seeded Random makes shuffles and
        /// picks repeatable.
        /// </summary>
        public static Random RandomValue
        {
            get { return randomValue != null ? randomValue : (randomValue = new Random()); }
            set { randomValue = value; }
        }

        /// <summary>
        /// Перемешивание массива - возвращает ссылку на этот возвращенный объект
        /// </summary>
        public static T[] ArrayShufle<T>(T[] array)
        {
            var random = RandomValue;
            // Shuffles in place and returns the same reference. Each index swaps with itself or a
            // later index, so every order is equally likely; an empty array is returned unchanged
            // and a single element stays put.
            for (int i = 0; i < array.Length; i++)
            {
                int j = random.Next(i, array.Length);
                T buff = array[i];
                array[i] = array[j];
                array[j] = buff;
            }
            return array;
        }

        /// <summary>
        /// Перемешивание списка (коллекции) - возвращает ссылку на этот возвращенный объект
        /// </summary>
        public static List<T> ListShufle<T>(List<T> list)
        {
            var random = RandomValue;
            for (int i = 0; i < list.Count; i++)
            {
                // The list is mutated in place, so callers holding the same list see the new
                // order.
                int j = random.Next(i, list.Count);
                T buff = list[i];
                list[i] = list[j];
                list[j] = buff;
            }
            return list;
        }

        /// <summary>
        /// Генерирование нового листа (коллекции)
        /// </summary>
        public static List<T> CreateList<T>(params T[] args)
        {
            return new List<T>(args);
        }

        /// <summary>
        /// Выбирает случайный элемент из массива
        /// </summary>
        public static T SelectRandom<T>(T[] array)
        {
            // Next() is never negative, so the modulo stays in range; an empty array throws
            // DivideByZeroException rather than IndexOutOfRange.
            return array[RandomValue.Next() % array.Length];
        }

        /// <summary>
        /// Выбирает случайный элемент из списка (коллекции)
        /// </summary>
        public static T SelectRandom<T>(List<T> list)
        {
            return list[RandomValue.Next() % list.Count];
        }

        /// <summary>
        /// Создает массив заполненный стандартными значениями. Стандартные значения присваются как ссылочные на однин и тот же объект
        /// </summary>
        /// <param name="length">Длина создаваемого объекта</param>
        /// <param name="defaultValue">Стандартное значение, присваемое всем элементам массива</param>
        public static T[] CreateArray<T>(int length, T defaultValue)
        {
            // Every slot receives the same defaultValue, so for reference types all elements point
            // to one object. A negative length throws.
            T[] result = new T[length];
            for (int i = 0; i < length; i++)
                result[i] = defaultValue;
            return result;
        }

        /// <summary>
        /// Отображает массив в строку, с разделителем ", "
        /// </summary>
        public static string ToString<T>(T[] array)
        {
            return ToString<T>(array, ", ");
        }

        /// <summary>
        /// Отображает массив массивов в строку, с разделителем ", "
        /// </summary>
        public static string ToString<T>(T[][] array)
        {
            return ToString<T>(array, ", ");
        }

        /// <summary>
        /// Вывод коллекции в строку
        /// </summary>
        public static string ToString<T>(List<T> list)
        {
            return ToString<T>(list, ", ");
        }

        /// <summary>
        /// Вывод коллекции в строку, с заданным разделителем
        /// </summary>
        public static string ToString<T>(List<T> list, string separator)
        {
            // "Array in null" and "Array is empty" are returned as text, so callers cannot tell
            // them from real content without comparing strings.
            if (list == null)
                return "Array in null";

            if (list.Count == 0)
                return "Array is empty";

            // The first element is written without a separator, so for 1,2,3 and ", " the result
            // is "1, 2, 3". A null element throws.
            StringBuilder res = new StringBuilder(list[0].ToString());
            for (int i = 1; i < list.Count; i++)
                res.Append(separator + list[i].ToString());

            return res.ToString();
        }

        /// <summary>
        /// Отображает массив в строку, с заданным разделителем
        /// </summary>
        public static string ToString<T>(T[] array, string separator)
        {
            if (array == null)
                return "Array in null";

            if (array.Length == 0)
                return "Array is empty";

            StringBuilder res = new StringBuilder(array[0].ToString());
            for (int i = 1; i < array.Length; i++)
                res.Append(separator + array[i].ToString());

            return res.ToString();
        }

        /// <summary>
        /// Отображает массив массивов в строку, с заданным разделителем
        /// </summary>
        public static string ToString<T>(T[][] array, string separator)
        {
            if (array == null)
                return "Array in null";

            if (array.Length == 0)
                return "Array is empty";

            // Rows join with newlines, while items within a row always use ", " whatever separator
            // is passed in; a null row prints "Array in null" on its line.
            StringBuilder res = new StringBuilder(ToString<T>(array[0]));
            for (int i = 1; i < array.Length; i++)
                res.Append("\n" + ToString<T>(array[i]));

            return res.ToString();
        }
    }

}
