using System;

/// <summary>
/// A doubly linked ring: Tail.Next is Head and Head.Previous is Tail. MapController keeps the
/// loaded map pages in it and turns the ring by adding a page at one end and removing it at the
/// other. The same value may be held by several nodes.
/// </summary>
public class DoublyCircularLinkedList<T> {

	/// <summary>
	/// The first node, or null when the list is empty.
	/// </summary>
	public Node<T> Head { get; private set; }

	/// <summary>
	/// The last node, or null when the list is empty.
	/// </summary>
	public Node<T> Tail {
		get { return Head == null ? null : Head.Previous; }
	}

	public int Count { get; private set; }

	public DoublyCircularLinkedList(){}

	public Node<T> AddFirst(T value){
		Node<T> node = Insert(value);
		Head = node;
		return node;
	}

	public Node<T> AddLast(T value){
		return Insert(value);
	}

	/// <summary>
	/// Throws InvalidOperationException when the list is empty.
	/// </summary>
	public void RemoveHead(){
		Remove(Head);
	}

	/// <summary>
	/// Throws InvalidOperationException when the list is empty.
	/// </summary>
	public void RemoveTail(){
		Remove(Tail);
	}

	// Links a new node between the tail and the head, so it becomes the tail; AddFirst then moves
	// the head onto it.
	private Node<T> Insert(T value){
		Node<T> node = new Node<T>(value);
		if(Head == null){
			node.Next = node;
			node.Previous = node;
			Head = node;
		}else{
			Node<T> tail = Head.Previous;
			node.Previous = tail;
			node.Next = Head;
			tail.Next = node;
			Head.Previous = node;
		}
		Count++;
		return node;
	}

	private void Remove(Node<T> node){
		if(node == null){
			throw new InvalidOperationException("The list is empty.");
		}
		if(node.Next == node){
			Head = null;
		}else{
			node.Previous.Next = node.Next;
			node.Next.Previous = node.Previous;
			if(node == Head){
				Head = node.Next;
			}
		}
		node.Next = null;
		node.Previous = null;
		Count--;
	}
}
