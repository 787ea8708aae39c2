using System.Windows.Forms;

namespace CommonStructuresNET
{
}
