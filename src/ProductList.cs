/*
 * An asset holding a list of products, created from the editor's Create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class ProductList : ScriptableObject
{
    public Product[] Products;
}
