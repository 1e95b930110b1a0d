/// <summary>
/// A node of DoublyCircularLinkedList. Next and Previous always point at nodes of the same list;
/// in a one-node list both point at the node itself. They are null once the node is removed.
/// </summary>
public class Node<T> {

	public T Value { get; set; }
	public Node<T> Next { get; internal set; }
	public Node<T> Previous { get; internal set; }

	public Node(T value){
		Value = value;
	}
}
