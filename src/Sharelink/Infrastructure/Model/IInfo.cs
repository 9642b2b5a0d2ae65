/*
 * Generic collection contract: items of T are added, removed by an int, cleared all at once, found
 * by an int id and enumerated.
 */
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace Sharelink.Infrastructure.Model
{
    public interface IInfo<T>
    {
        void Add(T con);

        void Remove(int rem);

        void RemoveAll();

        T Find(int id);

        IEnumerable<T> GetItems();
    }
}
