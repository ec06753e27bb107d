// Stand-in for GenericRepository.CoreInterfaces (not served by any registry): a record that can be saved by its key.
namespace GenericRepository.CoreInterfaces;

public interface ISaveable<TKey>
{
    TKey Id { get; set; }
}
