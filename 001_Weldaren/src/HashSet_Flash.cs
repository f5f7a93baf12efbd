/*
 * Generic hash set that derives from HashSet<T> and adds no members.
 */
using System.Collections.Generic;

public class HashSet_Flash<T> : HashSet<T>
{
}
